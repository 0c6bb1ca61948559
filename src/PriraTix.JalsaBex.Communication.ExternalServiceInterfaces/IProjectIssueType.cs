/*
 * A project's issue type: id, name and a Color string.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectIssueType : IIdNameProperty
    {        
        string Color { get; set; }        
    }
}
