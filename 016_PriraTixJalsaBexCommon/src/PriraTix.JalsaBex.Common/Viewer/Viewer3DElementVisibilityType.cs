namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    public enum Viewer3DElementVisibilityType
    {
        KeepCurrentState = 0,
        RestoreViewpointElementVisibility = 1,
        IsolateSelectedElements = 2,
        ShowAllElements = 3
    }
}
