/*
 * A project's issue status with a Color and a HasAccess flag.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectIssueStatus : IIdNameProperty
    {        
        bool HasAccess { get; set; }
        string Color { get; set; }        
    }
}
