/*
 * Holds the visibility and tooltip text of a clash warning icon, raising a change notification on
 * every assignment, even when the value is unchanged.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;

public class ClashWarningViewModel : ViewModel
{
    private string warningImageTooltip;
    private bool isWarningImageVisible;


    public string WarningImageTooltip
    {
        get => warningImageTooltip;
        set
        {
            warningImageTooltip = value;
            OnPropertyChanged(nameof(WarningImageTooltip));
        }
    }

    public bool IsWarningImageVisible
    {
        get => isWarningImageVisible;
        set
        {
            isWarningImageVisible = value;
            OnPropertyChanged(nameof(IsWarningImageVisible));
        }
    }
}
