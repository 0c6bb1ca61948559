/*
 * Codes the built-in project attributes 2 to 14 and adds aliases that share codes, such as Group
 * equal to IssueGroup's 10; ToString on a shared value may return either name.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    public enum ProjectSystemAttributeType
    {
        Zone = 2,
        Phase = 3,
        Status = 4,
        Type = 5,
        Discipline = 6,
        Priority = 7,
        AssignedTo = 8,
        Team = 9,
        IssueGroup = 10,
        DueDate = 11,
        Notify = 12,
        Visibility = 13,
        Confidentiality = 14,
        Disciplines = Discipline,
        Group = IssueGroup,
        IssueStatus = Status,
        IssueType = Type,
        Teams = Team
    }
}
