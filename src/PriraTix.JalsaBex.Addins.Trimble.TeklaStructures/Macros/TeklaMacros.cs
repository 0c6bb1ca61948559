/*
 * Enumerates the kinds of macro action the add-in can express: view selection and orientation,
 * screenshots, and isolating or hiding elements.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Macros
{
    public enum MacroActionType
    {
        /// <summary>
        /// Undefined is 0, so an uninitialised MacroActionType value reads as Undefined.
        /// </summary>
        Undefined = 0,
        SetSelectedView = 1,
        SetActiveView = 2,
        ChangeViewOrientation = 3,
        FitWorkAreaOfSelectedViews = 4,
        OpenScreenshotWindow = 5,
        TakeScreenshotAndCloseScreenshotWindow = 6,
        CloseScreenshotWindow = 7,
        TakeDrawingScreenshotAndCloseScreenshotWindow = 8,
        IsolateSelectedElements = 9,
        HideSelectedElements = 10
    }
}
