/*
 * Echoes the creation request and adds the new hub's string Id.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubCreationOutput : HubCreationInput
    {
        public string Id { get; set; }

        public HubCreationOutput()
        { }

        /// <summary>
        /// Copies HubName and GlobalUserName from the request, and Id stays null until it is set.
        /// </summary>
        public HubCreationOutput(HubCreationInput hubCreationInput)
        {
            HubName = hubCreationInput.HubName;
            GlobalUserName = hubCreationInput.GlobalUserName;
        }
    }
}
