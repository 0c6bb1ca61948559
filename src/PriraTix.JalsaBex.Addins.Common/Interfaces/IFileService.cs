using PriraTix.JalsaBex.Addins.Common.PresentationUtils;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IFileService
{
    /// <summary>
    /// Shows a filebrowse dialog to the user
    /// </summary>
    string[] BrowseForFiles(OpenFileDialogOptions options);
}
