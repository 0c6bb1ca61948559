/*
 * Carries a view model, and the view type to show it in, for a modal-view request. DialogResult is
 * settable so the handler can report the outcome back.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ShowModalViewEventArgs : EventArgs
    {
        public ViewModel ViewModel {get;}

        public Type ViewType { get; set; }
        public bool DialogResult { get; set; }

        public ShowModalViewEventArgs(Type viewType, ViewModel viewModel)
        {
            this.ViewType = viewType;
            this.ViewModel = viewModel;
        }
    }
}
