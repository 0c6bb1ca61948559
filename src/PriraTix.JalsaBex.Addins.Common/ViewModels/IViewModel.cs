/*
 * View model contract: change notification, modified and loading flags, a modal view request
 * event, and a close request that returns a result.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

public interface IViewModel : INotifyPropertyChanged
{
    bool IsModified { get; set; }

    bool IsLoading { get; set; }

    event EventHandler<ShowModalViewEventArgs> ShowModalView;

    CloseViewRequestResult RequestCloseView();
}
