/*
 * Result of creating a hub: the creation input fields plus the new hub's Id.
 */
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubCreationOutput : HubCreationInput {
        public string Id { get; set; }
        public HubCreationOutput() {
        }

        /// <summary>
        /// Copies only HubName and GlobalUserName from the input, so DataCenterId stays 0 and Id
        /// stays null until they are set separately.
        /// </summary>
        public HubCreationOutput(HubCreationInput hubCreationInput)
        {
            HubName = hubCreationInput.HubName;
            GlobalUserName =  hubCreationInput.GlobalUserName;
        }
    }
}
