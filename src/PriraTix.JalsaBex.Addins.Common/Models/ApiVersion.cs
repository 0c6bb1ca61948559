/*
 * API versions numbered from one, so v2 is 2 and v3 is 3.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum ApiVersion
{
    v1 = 1,
    v2,
    v3
}
