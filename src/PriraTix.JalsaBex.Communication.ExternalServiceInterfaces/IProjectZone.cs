/*
 * A project zone: id, name and a Color string.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectZone : IIdNameProperty
    {        
        string Color { get; set; }        
    }
}
