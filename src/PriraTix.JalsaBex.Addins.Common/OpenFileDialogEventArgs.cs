/*
 * Holds the filter string for an open-file dialog, set once at construction.
 */
namespace PriraTix.JalsaBex.Addins.Common;


public class OpenFileDialogEventArgs(string filter)
{
    #region Public properties

    public string Filter { get; private set; } = filter;

    #endregion
}
