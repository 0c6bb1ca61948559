/*
 * A project phase: id, name and a Color string.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectPhase : IIdNameProperty
    {        
        string Color { get; set; }        
    }
}
