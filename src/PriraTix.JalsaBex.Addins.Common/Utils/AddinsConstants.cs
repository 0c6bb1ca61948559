/*
 * HTTP header names for the add-in version and name, plus a generic product name.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class AddinsConstants
{
    public const string ADDIN_VERSION_HTTP_HEADER = "x-jalsabex-addins-version";
    public const string ADDIN_NAME_HTTP_HEADER = "x-jalsabex-addins-name";
    public const string ADDIN_GENERIC_PRODUCT_NAME = "JalsaBex";
}
