/*
 * The single member FileSets is zero, which is also the default value.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Enums
{
    public enum ProjectSheetAdditionalInclude
    {
        FileSets
    }
}
