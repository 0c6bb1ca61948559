/*
 * Project input that carries only what NamedItem defines; ProjectSummary extends it.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSummaryInput : NamedItem
    {
    }
}
