/*
 * Holds one settable boolean flag per issue attribute; IProject exposes an instance of it as
 * IssueMandatoryAttributes.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IIssueMandatoryAttributes
    {
        /// <summary>
        /// The fifteen flags are independent, and nothing here links one flag to another, so any
        /// combination of values is allowed.
        /// </summary>
        bool IssueCreatorAttribute { get; set; }
        bool IssueNumberAttribute { get; set; }
        bool ZoneAttribute { get; set; }
        bool PhaseAttribute { get; set; }
        bool PriorityAttribute { get; set; }
        bool TypeAttribute { get; set; }
        bool TitleAttribute { get; set; }
        bool DescriptionAttribute { get; set; }
        bool StatusAttribute { get; set; }
        bool DueDateAttribute { get; set; }
        bool AssignedToAttribute { get; set; }
        bool ContactAttribute { get; set; }
        bool ArchivedAttribute { get; set; }
        bool LabelAttribute { get; set; }
        bool IssueGroupsAttribute { get; set; }
    }
}
