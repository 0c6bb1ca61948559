/*
 * Adds an Order number and a Color string to an id and name, describing one issue priority of a
 * project.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces.Properties;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectIssuePriority : IIdNameProperty
    {        
        int Order { get; set; }
        string Color { get; set; }
    }
}
