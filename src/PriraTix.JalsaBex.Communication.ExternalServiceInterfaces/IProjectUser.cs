/*
 * A user's project role and optional default filter template id.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectUser
    {
        int? DefaultIssueFilterTemplateId { get; set; }
        UserRole Role { get; set; }
    }
}
