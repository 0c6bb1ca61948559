// Stand-in for Telerik UI for WPF (commercial, not served): RadObservableCollection, an ObservableCollection whose notifications can be held back.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Telerik.Windows.Data
{
    /// <summary>An observable collection that can hold back its notifications and then report all changes as one reset.</summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        private bool NotificationsSuspended => suspendCount > 0;

        public void SuspendNotifications()
        {
            suspendCount++;
        }

        public void ResumeNotifications()
        {
            if (suspendCount == 0 || --suspendCount > 0 || !changedWhileSuspended)
            {
                return;
            }

            changedWhileSuspended = false;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (NotificationsSuspended)
            {
                changedWhileSuspended = true;
                return;
            }

            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (NotificationsSuspended)
            {
                return;
            }

            base.OnPropertyChanged(e);
        }
    }
}
