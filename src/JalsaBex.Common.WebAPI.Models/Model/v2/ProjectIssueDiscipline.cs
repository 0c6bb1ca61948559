using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// A class representing a discipline of an issue of a porject.
    /// </summary>
    public class ProjectIssueDiscipline : NamedItemId
    {
    }
}
