/*
 * View model for a banner that announces the clash-to-issue feature, with three commands for the
 * view. Collapsing only sets NewFeatureBannerCollapsed and raises its change notification. The
 * do-not-show-again command also saves a user setting before collapsing. The learn-more command
 * starts the URL held in resources.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Diagnostics;
using System.Windows.Input;

 namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ClashToIssueNewFeatureBannerViewModel : ViewModel
    {
        public ClashToIssueNewFeatureBannerViewModel()
        {
            DoNotShowAgainCommand = new RelayCommand(AlwaysCollapseNewFeatureBanner);

            CollapsedNewFeatureBannerCommand = new RelayCommand(CollapseNewFeatureBanner);

            LearnMoreCommand = new RelayCommand(LearnMore);
        }

        /// <summary>
        /// Starts false, so a new instance shows the banner until a command collapses it.
        /// </summary>
        private bool newFeatureBannerCollapsed;

        public ICommand CollapsedNewFeatureBannerCommand { get; }

        public ICommand LearnMoreCommand { get; }

        public ICommand DoNotShowAgainCommand { get; }

        /// <summary>
        /// New banner if false, hidden if true
        /// </summary>
        public bool NewFeatureBannerCollapsed
        {
            get { return newFeatureBannerCollapsed; }

            set
            {
                newFeatureBannerCollapsed = value;
                OnPropertyChanged("NewFeatureBannerCollapsed");
            }
        }

        private void CollapseNewFeatureBanner()
        {
            NewFeatureBannerCollapsed = true;
        }

        private void LearnMore()
        {
            // Starts the resource URL as a process, which opens it in the default handler.
            Process.Start(Resources.ClashToIssueLearnMoreURL);
        }

        /// <summary>
        /// Only show the banner once. Stop showing the banner on window creation after user has collapsed this banner
        /// </summary>
        private void AlwaysCollapseNewFeatureBanner()
        {
            // The setting is saved before collapsing, so the choice outlives this instance, whose
            // collapse only changes the current binding.
            Properties.Settings.Default.ClashToIssueAlwaysCollapseNewFeatureBanner = true;
            Properties.Settings.Default.Save();
            CollapseNewFeatureBanner();
        }
    }
}
