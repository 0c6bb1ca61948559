/*
 * Id, ProjectId and Name, shared by ProjectPhase, ProjectTeam, ProjectTeamUpdate and ProjectZone.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IProjectIssueBase
    {
        int Id { get; set; }
        int ProjectId { get; set; }
        string Name { get; set; }
    }
}
