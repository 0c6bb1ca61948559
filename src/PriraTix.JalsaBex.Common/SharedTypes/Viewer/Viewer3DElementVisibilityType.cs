/*
 * Eight 3D viewer element visibility modes coded 0 to 7 in declaration order; KeepCurrentState is
 * the default.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    public enum Viewer3DElementVisibilityType
    {
        KeepCurrentState = 0,
        RestoreViewpointElementVisibility = 1,
        IsolateSelectedElements = 2,
        ShowAllElements = 3,
        StorageDefault = 4,
        Hide3DElementsWhenNoIssue = 5,
        ShowAll3DElements = 6,
        HighlightAll = 7
    }
}
