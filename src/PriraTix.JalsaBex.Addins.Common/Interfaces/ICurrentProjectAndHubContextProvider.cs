/*
 * Holds the selected hub and project for the session; the Has flags report whether a selection
 * exists, and project details are set separately from the project summary.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface ICurrentProjectAndHubContextProvider
{
    bool HasSelectedHub { get; }

    HubDetail SelectedHub { get; }

    void SetSelectedHub(HubDetail hubSummary);

    bool HasSelectedProject { get; }

    ProjectSummary SelectedProject { get; }

    ProjectDetailModel SelectedProjectDetails { get; }

    void SetSelectedProject(ProjectSummary projectSummary);

    void SetSelectedProjectDetails(ProjectDetailModel projectDetails);
}
