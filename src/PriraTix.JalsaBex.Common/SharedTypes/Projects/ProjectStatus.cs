/*
 * Project states coded 0, 2 and 3; All is -1, and no member is 1.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    public enum ProjectStatus
    {
        Active = 0,
        CompletionPending = 2,
        Completed = 3,
        All = -1,
    }
}
