// Stand-in for Caliburn.Micro's PropertyChangedBase (not served here): change notification by name or by expression, and OnUIThread.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    /// <summary>
    /// Base class that raises <see cref="PropertyChanged"/> for the properties of its subclasses.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property, on the calling thread
        /// (WPF bindings marshal scalar property changes to the UI thread themselves).
        /// </summary>
        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property that the expression reads, e.g. <c>() => Name</c>.
        /// </summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            Expression body = property.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must read a property, e.g. () => Name.", nameof(property));
            }

            NotifyOfPropertyChange(member.Member.Name);
        }

        /// <summary>
        /// Runs the action on the UI thread of the running WPF application, or inline when there is none
        /// or the caller is already on it.
        /// </summary>
        protected virtual void OnUIThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            UiThread.Run(action);
        }
    }

    /// <summary>
    /// Keeps the PresentationFramework lookup out of <see cref="PropertyChangedBase"/>'s own methods.
    /// </summary>
    internal static class UiThread
    {
        public static void Run(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
