/*
 * Names the macro steps available for views, work areas and screenshot windows as one closed set
 * of values.
 */
namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Macros
{
    internal enum MacroAction
    {
        /// <summary>
        /// As the first member, Undefined has value zero, so a default or unset MacroAction reads
        /// as Undefined.
        /// </summary>
        Undefined,
        SetSelectedView,
        SetActiveView,
        ChangeViewOrientation,
        FitWorkAreaOfSelectedViews,
        OpenScreenshotWindow,
        TakeScreenshotAndCloseScreenshotWindow,
        CloseScreenshotWindow,
        TakeDrawingScreenshotAndCloseScreenshotWindow
    }
}
