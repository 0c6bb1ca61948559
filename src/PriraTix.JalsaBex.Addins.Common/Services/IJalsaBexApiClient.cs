/*
 * Declares the asynchronous client the add-ins use for the web service: issues, viewpoints,
 * comments, attachments, 3D models and IFC revisions, 2D sheets, file sets, automated publish
 * tasks, hubs, projects, users and settings. Most calls take a context object for a hub, project,
 * issue or automated task, and that context identifies the resource the request targets. Some
 * uploads and the clash publishing calls accept a cancellation token; UploadSheet2DAsync and the
 * remaining calls do not.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using JalsaBex.Common.WebAPI.Models.Model.v3.Issue;
using PriraTix.JalsaBex.Addins.Common.Models;
using Attachment = JalsaBex.Common.WebAPI.Models.Model.v2.Common.Attachment;
using ProductVersionInformation = JalsaBex.Common.WebAPI.Models.Model.v2.ProductVersionInformation;
using Project2DSheetRevisionSummary = JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetRevisionSummary;
using ProjectDetail = JalsaBex.Common.WebAPI.Models.Model.v3.Project.ProjectDetail;
using ProjectUser = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectUser;
using Project2DSheetSummary = JalsaBex.Common.WebAPI.Models.Model.v2.Project2DSheetSummary;
using ProjectSummary = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public interface IJalsaBexApiClient
{
    /// <summary>
    /// The only synchronous member, and it takes no context.
    /// </summary>
    void ResetBaseUrl();

    Task<IList<Attachment>> GetAttachmentsAsync(IssueApiContext requestContext);

    /// <summary>
    /// Both viewpoint calls return a ViewpointSummary; CreateOrUpdateIssueViewpoint is a separate
    /// path that also carries image bytes and their extension.
    /// </summary>
    Task<ViewpointSummary> CreateViewpoint(IssueApiContext requestContext, ViewpointCreationDto viewpointDto);
    Task<ViewpointSummary> UpdateViewpoint(IssueApiContext requestContext, ViewpointUpdateDto viewpointDto);

    /// <summary>
    /// The caller passes operationId alongside the DTO; UpdateIssue takes the same kind of value.
    /// </summary>
    Task<IssueModificationSummary> CreateIssue(ProjectApiContext requestContext, IssueCreationDto issueDto, string operationId);

    /// <summary>
    /// Takes a file path, whereas PublishIssueWithClashes takes one issue with its clashes and
    /// viewpoints in memory.
    /// </summary>
    Task<IssueWithClashCreationOutput> PublishIssuesWithClashes(ProjectApiContext requestContext, string filePath, CancellationToken cancellationToken);

    Task<IssueCreationOperationResult> PublishIssueWithClashes(ProjectApiContext requestContext,
        SingleIssueWithClashesAndViewpoints issueWithClashesAndViewpoints, CancellationToken cancellationToken);

    /// <summary>
    /// Takes a hub key rather than a context; projectId defaults to null, so callers may omit the
    /// project.
    /// </summary>
    Task<ICollection<string>> GetFeatureFlags(string hubKey, int? projectId = null);
    Task<IList<Project3DModelFolderSummary>> GetProject3DModelsFolders(ProjectApiContext requestContext);
    Task<IList<AttachmentUploadResult>> UploadAttachmentsAsync(IssueApiContext requestContext, ICollection<PendingAttachmentViewModel> attachments, CancellationToken cancelToken);
    /// <summary>
    /// The second overload also sends Project3DModelInput metadata for the new model.
    /// </summary>
    Task<Project3DModelSummaryExtended> UploadIfcAsync(ProjectApiContext requestContext, string name, Stream ifcFileStream, CancellationToken cancelToken);
    Task<Project3DModelSummaryExtended> UploadIfcAsync(ProjectApiContext requestContext, string name, Stream ifcFileStream, CancellationToken cancelToken, Project3DModelInput modelMetadata);
    Task Move3DModelToFolder(ProjectApiContext requestContext, int modelId, int? folderId);
    Task DeleteAttachmentAsync(IssueApiContext requestContext, int attachmentId);
    Task<IList<Project3DModelSummaryExtended>> GetProject3DModelsSummary(ProjectApiContext requestContext);
    Task<Project3DModelDetail> GetProject3DModel(ProjectApiContext requestContext, int modelId);
    /// <summary>
    /// Takes several model ids and returns a list of details, unlike GetProject3DModel for a single
    /// id.
    /// </summary>
    Task<List<Project3DModelDetail>> GetProject3DModels(ProjectApiContext requestContext, IEnumerable<int> modelIds);
    /// <summary>
    /// Targets the existing model given by project3DModelId; the second overload also sends
    /// revision metadata.
    /// </summary>
    Task<Project3DModelRevisionSummary> UploadIfcRevisionAsync(ProjectApiContext requestContext, string ifcFileName, Stream ifcFileStream, int project3DModelId, CancellationToken cancelToken);
    Task<Project3DModelRevisionSummary> UploadIfcRevisionAsync(ProjectApiContext requestContext, string ifcFileName, Stream ifcFileStream, int project3DModelId, CancellationToken cancelToken, Project3DModelRevisionInput revisionMetadata);
    /// <summary>
    /// Sends one sheet content stream together with a sequence of sheet metadata entries.
    /// </summary>
    Task<Project2DSheetSummary> UploadSheet2DAsync(ProjectApiContext requestContext, IEnumerable<Project2DSheetInput> sheetsMetadata, Stream sheetContentStream);
    /// <summary>
    /// The argument order differs from the neighbouring calls: sheetId comes before the context.
    /// </summary>
    Task<IList<Project2DSheetRevisionSummary>> GetSheetRevisions(int sheetId, ProjectApiContext requestContext);
    Task ReplaceSheetFileSetAssociations(ProjectApiContext requestContext, int sheetId, ProjectSheetRevisionsPatchInput patch);
    Task<IList<ProjectFileSetDetails>> GetFileSets(ProjectApiContext requestContext);
    /// <summary>
    /// CreateAutomatedTask works from a project context, while the other task members address an
    /// existing task through an AutomatedTaskApiContext.
    /// </summary>
    Task<PublishAutomatedTask> GetPublishTask(AutomatedTaskApiContext apiContext);
    /// <summary>
    /// TResult must derive from AutomatedTask and have a parameterless constructor, so the caller
    /// picks the concrete task type returned.
    /// </summary>
    Task<TResult> CreateAutomatedTask<TResult>(ProjectApiContext apiContext, CreateIfcPublishTask taskToCreate) where TResult : AutomatedTask, new();
    Task StartPublishTask(AutomatedTaskApiContext automatedTaskApi);
    Task CompletePublishTask(AutomatedTaskApiContext context, AutomatedTaskHistoryEntryWithUpdateInput data);
    Task PublishFailedTask(AutomatedTaskApiContext apiContext, AutomatedTaskHistoryData data);
    Task DeleteTask(AutomatedTaskApiContext automatedTask);

    Task<IEnumerable<HubDetail>> GetHubList();
    Task<ProjectDetail> GetProjectDetails(ProjectApiContext requestContext);
    Task<List<ProjectIssueStatus>> GetAllProjectStatuses(ProjectApiContext requestContext);
    Task<List<UserTemplateDetail>> GetAllUserTemplates(ProjectApiContext requestContext);
    Task<UserAddinSettings> SaveUserAddinSettings(HubApiContext hubApiContext, UserAddinSettings data);
    Task<List<UserSummary>> GetUsersForTeams(ProjectApiContext requestContext, List<int> teamsId);
    Task<IssueDetail> GetIssueDetail(IssueApiContext requestContext);
    Task<CommentSummary> CreateIssueComment(IssueApiContext requestContext, IssueCommentInput comment);
    Task<ViewpointSummary> CreateOrUpdateIssueViewpoint(IssueApiContext requestContext, int? viewpointId, ViewpointInput viewpointInput, byte[] imageData, string imageExtension);
    Task<CommentSummary> CreateViewpointComment(IssueApiContext requestContext, int viewpointId, IssueCommentInput comment);
    Task<IssueHistory> GetIssueHistory(IssueApiContext requestContext);
    /// <summary>
    /// Takes the hub id as a plain string, and returns ProjectSummary from the data layer rather
    /// than the web API models.
    /// </summary>
    Task<IEnumerable<ProjectSummary>> GetProjects(string selectedHubId);
    Task<IEnumerable<ProjectUser>> GetProjectUsersAsync(ProjectApiContext context);
    Task ArchiveIssue(IssueApiContext issueContext);
    /// <summary>
    /// Archives several issues through one patch input, unlike ArchiveIssue, which takes a single
    /// issue context.
    /// </summary>
    Task BulkArchiveIssues(ProjectApiContext projectApiContext, IssuePatchArchiveIssues issuePatchArchiveIssue);
    /// <summary>
    /// startRecord and returnCount select the window of results, sort is a string, and filters
    /// narrows the query.
    /// </summary>
    Task<IssuesListResult> GetIssues(ProjectApiContext projectApiContext, int startRecord, int returnCount, string sort, IssueFilterSummary filters);
    Task<IssueModificationSummary> UpdateIssue(ProjectApiContext requestContext, IssueUpdateDto issueDto, string operationId);
    Task<ProductVersionInformation> GetLatestProductVersion(string productId);
    /// <summary>
    /// Takes a hub key and the add-in type, which selects the settings returned with the user.
    /// </summary>
    Task<UserDetailWithAddinSettings> GetUserInfoWithAddinSettings(string hubKey, SettingsAddinType type);
}
