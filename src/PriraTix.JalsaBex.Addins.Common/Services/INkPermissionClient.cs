/*
 * Fetches one user's capabilities for a project, keyed by hub, project and user ids.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public interface INkPermissionClient
{
    Task<ProjectUserCapabilityDto> GetPermissionsAsync(string hubHashId, int projectId, string userId);
}
