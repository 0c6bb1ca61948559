/*
 * Input for a file set that reuses the v2 named item shape unchanged.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectFileSetInput : v2.NamedItem
    {
    }
}
