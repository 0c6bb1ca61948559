/*
 * Issue editing modes; ViewOnly and NoEdition alias ReadOnly, and Create aliases Creation.
 */
namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

public enum IssueEditMode
{
    ReadOnly,
    Creation,
    Edition,
    MultipleEdition,
    ViewOnly = ReadOnly,
    NoEdition = ReadOnly,
    Create = Creation
}
