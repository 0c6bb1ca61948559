/*
 * Selects the kind of task dialog: custom, warning, error, information or shield.
 */
namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public enum TaskDialogType
{
    Custom,
    Warning,
    Error,
    Information,
    Shield
}
