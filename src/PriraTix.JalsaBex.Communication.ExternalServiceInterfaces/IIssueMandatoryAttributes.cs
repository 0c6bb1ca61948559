/*
 * One flag per issue attribute, such as zone, phase, priority, due date or notify, marking which
 * attributes are mandatory for an issue.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueMandatoryAttributes
	{
		bool Zone { get; set; }
		bool Phase { get; set; }
		bool AssignedTo { get; set; }
		bool Priority { get; set; }
		bool Label { get; set; }
		bool Team { get; set; }
		bool IssueGroup { get; set; }
		bool DueDate { get; set; }
		bool Notify { get; set; }
		bool Status { get; set; }
		bool Type { get; set; }
	}
}
