/*
 * Hub creation input: name, global user name and data center id. HubName must be 1 to 40
 * characters when annotations are validated.
 */
using System.ComponentModel.DataAnnotations;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubCreationInput {
        [MinLength(1)]
        [MaxLength(40)]
        public string HubName { get; set; }
        public string GlobalUserName { get; set; }
        public int DataCenterId { get; set; }
    }
}
