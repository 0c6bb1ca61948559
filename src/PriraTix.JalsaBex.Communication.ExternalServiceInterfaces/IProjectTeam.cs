/*
 * Links a project to a team by their two ids.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectTeam
    {
        int ProjectId { get; set; }
        int TeamId { get; set; }
    }
}
