// Stand-in for Microsoft.Xaml.Behaviors' Behavior<T> (not served here): a dependency object attached to one element, with OnAttached/OnDetaching hooks.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Adds behaviour to an element of type <typeparamref name="T"/>. Subclasses hook the element's events in
    /// <see cref="OnAttached"/> and unhook them in <see cref="OnDetaching"/>.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The element this behaviour is attached to, or null when detached.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches the behaviour to <paramref name="dependencyObject"/>, which must be a <typeparamref name="T"/>.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }

            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }

            if (!(dependencyObject is T element))
            {
                throw new InvalidOperationException(
                    $"{GetType().Name} can only be attached to a {typeof(T).Name}, not to a {dependencyObject.GetType().Name}.");
            }

            AssociatedObject = element;
            OnAttached();
        }

        /// <summary>
        /// Detaches the behaviour from its element.
        /// </summary>
        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>
        /// Called after the behaviour is attached to <see cref="AssociatedObject"/>.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the behaviour is detached from <see cref="AssociatedObject"/>.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }
    }
}
