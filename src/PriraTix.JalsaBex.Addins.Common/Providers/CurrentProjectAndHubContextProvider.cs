/*
 * Holds the hub, project and project details the user has selected, which other providers read.
 * Setting the hub to null also clears the selected project. Setting the project to null clears its
 * details. Setting a non-null hub or project leaves the dependent selection unchanged.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    internal class CurrentProjectAndHubContextProvider : ICurrentProjectAndHubContextProvider
    {
        public bool HasSelectedHub => this.SelectedHub != null;

        public HubDetail SelectedHub { get; private set; }

        public bool HasSelectedProject => this.SelectedProject != null;

        public ProjectSummary SelectedProject { get; private set; }
        public ProjectDetailModel SelectedProjectDetails { get; private set; }

        public void SetSelectedHub(HubDetail hubSummary)
        {
            this.SelectedHub = hubSummary;

            if (this.SelectedHub == null)
            {
                this.SelectedProject = null;
            }
        }

        public void SetSelectedProject(ProjectSummary projectSummary)
        {
            this.SelectedProject = projectSummary;
            if (projectSummary == null)
            {
                this.SelectedProjectDetails = null;
            }
        }

        /// <summary>
        /// Not checked against SelectedProject, so callers must keep the details and the summary in
        /// step themselves.
        /// </summary>
        public void SetSelectedProjectDetails(ProjectDetailModel projectDetails)
        {
            this.SelectedProjectDetails = projectDetails;
        }
    }
}
