namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// A view of the model offered to views to issues; the lists show its name.
    /// </summary>
    public class ViewToPublishViewModel : ViewModel
    {
        public ViewToPublishViewModel(ViewViewModel view)
        {
            View = view;
        }

        public ViewViewModel View { get; }

        /// <summary>
        /// The lists display this text, so it must stay the view's name.
        /// </summary>
        public override string ToString() => View.Name;
    }
}
