/*
 * Event data that passes a progress view model to whatever shows the progress dialog.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

public class BeginProgressDialogEventArgs(ProgressViewModel progressViewModel) : EventArgs
{
    

    #region Public properties

    public ProgressViewModel ProgressViewModel { get; } = progressViewModel;

    /// <summary>
    /// Null until something assigns it through the public setter.
    /// </summary>
    public ProgressWorkerUIContext ProgressWorkerUiContext { get; set; } = null;

    #endregion
}
