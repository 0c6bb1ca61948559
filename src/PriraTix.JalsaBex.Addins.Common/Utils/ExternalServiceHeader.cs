/*
 * Constants for an external service header: its namespace and the project id and language names.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class ExternalServiceHeader
{
    public const string NAMESPACE = "http://www.jalsabex.example/";
    public const string PROJECT_ID = "ProjectId";
    public const string LANGUAGE = "Language";
}
