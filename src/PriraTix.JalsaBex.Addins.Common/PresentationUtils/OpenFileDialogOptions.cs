/*
 * Options for an open-file dialog: multiple selection and the file filter.
 */
namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public class OpenFileDialogOptions
{
    public bool MultiSelect { get; set; }

    public string Filter { get; set; }
}
