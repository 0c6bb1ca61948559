/*
 * Builds the API context objects for hub, project, issue and automated-task calls. It reads the
 * hub id and project id from the shared current-project-and-hub provider each time a Create method
 * runs. Nothing is cached, so every context reflects the hub and project selected at the moment it
 * is built.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class ApiContextFactory : IApiContextFactory
    {
        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubProvider;

        /// <summary>
        /// Dereferences SelectedHub directly, so creating any context with no hub selected throws a
        /// NullReferenceException; ProjectId has the same need for a selected project.
        /// </summary>
        private string HubId => this.currentProjectAndHubProvider.SelectedHub.Id;
        private int ProjectId => this.currentProjectAndHubProvider.SelectedProject.Id;

        public ApiContextFactory(ICurrentProjectAndHubContextProvider currentProjectAndHubProvider)
        {
            this.currentProjectAndHubProvider = currentProjectAndHubProvider;
        }

        public ProjectApiContext CreateProjectApiContext()
        {
            return new ProjectApiContext(this.HubId, this.ProjectId);
        }

        public AutomatedTaskApiContext CreateAutomatedTaskContext(int taskId)
        {
            return new AutomatedTaskApiContext(this.HubId, this.ProjectId, taskId);
        }

        public IssueApiContext CreateIssueContext(int issueId)
        {
            return new IssueApiContext(this.HubId, this.ProjectId, issueId);
        }

        public HubApiContext CreateHubApiContext()
        {
            return new HubApiContext(this.HubId);
        }
    }
}
