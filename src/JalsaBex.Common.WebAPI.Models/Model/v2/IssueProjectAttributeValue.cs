namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issue Project Attribute
	/// </summary>
	public class IssueProjectAttributeValue : ProjectAttributeValue
	{
	}
}
