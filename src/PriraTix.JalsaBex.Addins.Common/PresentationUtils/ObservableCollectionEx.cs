using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// An observable collection whose change notifications can be held back while many items are added; turning
/// <see cref="SupressNotification"/> off again sends one reset for all the changes made meanwhile.
/// </summary>
public class ObservableCollectionEx<T> : ObservableCollection<T>
{
    private bool supressNotification;
    private bool changedWhileSupressed;

    public bool SupressNotification
    {
        get => supressNotification;
        set
        {
            supressNotification = value;
            // The reset is sent only when suppression is turned off after a held-back change, and
            // at most once per suppressed period.
            if (!value && changedWhileSupressed)
            {
                changedWhileSupressed = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (supressNotification)
        {
            // The details of each change are dropped, and listeners must rebuild from the single
            // reset. PropertyChanged for Count and the indexer is still raised.
            changedWhileSupressed = true;
            return;
        }

        base.OnCollectionChanged(e);
    }
}
