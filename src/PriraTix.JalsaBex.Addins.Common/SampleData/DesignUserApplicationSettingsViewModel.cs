/*
 * Sets the application name of a UserApplicationSettingsViewModel to a designer label, so previews
 * show a recognisable name.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignUserApplicationSettingsViewModel : UserApplicationSettingsViewModel
    {
        public DesignUserApplicationSettingsViewModel()
        {
            ApplicationName = "[WPF Designer]";
        }
    }
}
