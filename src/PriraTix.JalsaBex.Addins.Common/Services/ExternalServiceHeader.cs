/*
 * Holds a namespace string and four header names, for user id, project id, language and IP
 * address.
 */
namespace PriraTix.JalsaBex.Addins.Common.Services
{
	public class ExternalServiceHeader
	{
		public const string NAMESPACE = "http://www.issuetracker.example/";

		public const string USER_ID = "UserId";

		public const string PROJECT_ID = "ProjectId";

		public const string LANGUAGE = "Language";

		public const string IP_ADDRESS = "IpAddress";
	}
}
