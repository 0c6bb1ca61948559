/*
 * Element visibility choices coded 0 to 2; DoNothing is the default.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    public enum ViewInModelElementsVisibilityType
    {
        DoNothing = 0,
        ShowHideSavedElements = 1,
        IsolateElements = 2
    }
}
