/*
 * Holds a hub's id and its required name as a serializable data contract, with data annotations
 * for validation and display.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "HubSummary", Namespace = "http://JalsaBex.co/ExternalClientService/2016/03/ProjectHub")]
    public class HubSummary : IHubSummary
    {
        public HubSummary()
        {
            // Id starts at -1 only for instances built in code. DataContractSerializer does not
            // run constructors, so a deserialized instance whose data lacks Id gets 0.
            Id = -1;
        }

        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the Name of the ProjectHub
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "A hub name is required")]
        [Display(Name = "Name", Prompt = "Enter a name for the hub")]
        public string Name { get; set; }
    }
}
