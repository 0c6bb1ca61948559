/*
 * CreateIssue and Point are aliases that share the values of NewIssue and AddLocation.
 */
namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public enum PickingMode
{
    NewIssue, NewViewpoint,
    CreateIssue = NewIssue,
    AddLocation,
    Point = AddLocation
}
