/*
 * Opens the standard open-file dialog with the caller's multiselect and filter options. It returns
 * the chosen full paths, or an empty array rather than null when the dialog is cancelled.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using Microsoft.Win32;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils
{
    public class WpfFileService : IFileService
    {
        public string[] BrowseForFiles(OpenFileDialogOptions options)
        {
            var fileChooser = new OpenFileDialog(){ Multiselect = options.MultiSelect, Filter = options.Filter};
            string[] selectedFiles = { };
            if (fileChooser.ShowDialog() == true)
            {
                selectedFiles = fileChooser.FileNames;
            }

            return selectedFiles;
        }
    }
}
