/*
 * Wraps the REST endpoints of the web API for the add-ins. It covers hubs, projects, issues and
 * their viewpoints, comments and attachments, 3D models, 2D sheets, file sets, clash tests,
 * automated publish tasks and feature flags. Small static builders turn an API context object into
 * a URL path, and the issue and sheet builders extend the project path. Each public method builds
 * a request with RestRequestFactory, adds query, JSON or multipart content, sends it through
 * HandleCallAsync and usually returns the response's deserialized Data. When a token refresh is
 * requested, the authenticator is asked first, and a failed refresh logs the session out.
 */
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using Attachment = JalsaBex.Common.WebAPI.Models.Model.v2.Common.Attachment;
using ProductVersionInformation = JalsaBex.Common.WebAPI.Models.Model.v2.ProductVersionInformation;
using Project2DSheetRevisionSummary = JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetRevisionSummary;
using ProjectDetail = JalsaBex.Common.WebAPI.Models.Model.v3.Project.ProjectDetail;
using ProjectUser = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectUser;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.Exceptions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.Collections;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Common.WebAPI.Models.Model.v2.Serializers;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Common.SharedTypes.Hubs;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using System.IO;
using JalsaBex.Common.WebAPI.Models.Model.v3.Issue;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using AdditionalInclude = JalsaBex.Common.WebAPI.Models.Model.v3.Enums.Project.ProjectSheetAdditionalInclude;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
    /// <summary>
    /// Path segments are joined with '/' and carry no leading slash, so each path is relative to
    /// whatever base address the request factory applies.
    /// </summary>
    public class JalsaBexApiClient : JalsaBexApiClientBase, IJalsaBexApiClient
    {
        /// <summary>
        /// Only the hub-key paths use this version. Project paths take theirs from the context's
        /// SupportedApiVersion, while the product, hub list and hub user paths write v3 directly.
        /// </summary>
        private const ApiVersion CURRENT_API_VERSION = ApiVersion.v3;

        /// <summary>
        /// Kept so TryRefreshTokenOnUnauthorizedResponse can ask for a new token.
        /// </summary>
        private readonly JalsaBexApiAuthenticator authenticator;
        /// <summary>
        /// Used only to log the user out when the token refresh fails.
        /// </summary>
        private readonly ISessionManager sessionManager;

        public JalsaBexApiClient(
            JalsaBexApiAuthenticator authenticator,
            OauthCredentialCache credentialCache,
            AddinReferenceBase addinReference,
            IConfigurationProvider configurationProvider,
            IDialogService dialogService,
            ISessionManager sessionManager)
            : base(authenticator, configurationProvider, addinReference)
        {
            this.authenticator = authenticator;
            this.sessionManager = sessionManager;
        }

        private static string BuildHubKeyPath(string hubKey) => $"{CURRENT_API_VERSION}/hubs/{hubKey}";

        /// <summary>
        /// Nests under the project path, so an issue URL reads like
        /// .../projects/{ProjectId}/issues/{IssueId}.
        /// </summary>
        private static string BuildIssuePath(IssueApiContext requestContext) => $"{BuildProjectPath(requestContext)}/issues/{requestContext.IssueId}";

        private static string BuildIssuesPath(ProjectApiContext projectApiContext) => $"{BuildProjectPath(projectApiContext)}/issues";

        private static string BuildBulkArchiveIssuesPath(ProjectApiContext projectApiContext) => $"{BuildProjectPath(projectApiContext)}/issues/archiveissues";

        private static string BuildProjectUsersPath(ProjectApiContext requestContext) => $"{BuildProjectPath(requestContext)}/users";

        /// <summary>
        /// Most project-scoped URLs are built on this method: issues, users, models, sheets, file
        /// sets, clash tests, automated tasks, statuses and templates.
        /// </summary>
        private static string BuildProjectPath(ProjectApiContext requestContext)
        {
            // A non-null HubKey wins, and the numeric HubId is the fallback. For example, with
            // HubKey null, HubId 7, ProjectId 12 and a version that renders as v3, the result is
            // "v3/hubs/7/projects/12".
            var projectIdentifier = requestContext.HubKey ?? requestContext.HubId.ToString();
            return $"{requestContext.SupportedApiVersion}/hubs/{projectIdentifier}/projects/{requestContext.ProjectId}";
        }

        private static string BuildProjectFileSetsPath(ProjectApiContext requestContext) => $"{BuildProjectPath(requestContext)}/filesets";

        private static string BuildProductVersionPath(string productId) => $"v3/products/{productId}";

        private static string BuildIfcPath(ProjectApiContext requestContext) => $"{BuildProjectPath(requestContext)}/models";

        private static string BuildSheetPath(ProjectApiContext requestContext) => $"{BuildProjectPath(requestContext)}/sheets";

        private static string BuildSpecificSheetPath(ProjectApiContext requestContext, int sheetId) => $"{BuildSheetPath(requestContext)}/{sheetId}";

        private static string BuildSheetRevisionPath(ProjectApiContext requestContext, int sheetId) => $"{BuildSpecificSheetPath(requestContext, sheetId)}/revisions";

        /// <summary>
        /// A null viewpointId gives the collection path used for creation, and a value gives the
        /// item path used for replacement (see CreateOrUpdateIssueViewpoint).
        /// </summary>
        private static string BuildIssueViewpointPath(IssueApiContext requestContext, int? viewpointId)
        {
            var baseViewpointPath = $"{BuildIssuePath(requestContext)}/viewpoints";
            return viewpointId == null ? baseViewpointPath : $"{baseViewpointPath}/{viewpointId}";
        }

        private static string BuildIssueViewpointElementsUrlsPath(IssueApiContext requestContext, int? viewpointId)
        {
            return $"{BuildIssuePath(requestContext)}/viewpoints/{viewpointId}/ElementsUrls";
        }

        /// <summary>
        /// Built on BuildIssueViewpointPath with a non-null id, so it always targets one viewpoint:
        /// .../viewpoints/{viewpointId}/comments.
        /// </summary>
        private static string BuildIssueViewpointCommentPath(IssueApiContext requestContext, int viewpointId)
        {
            return $"{BuildIssueViewpointPath(requestContext, viewpointId)}/comments";
        }

        private static string BuildIssueCommentPath(IssueApiContext requestContext) => $"{BuildIssuePath(requestContext)}/comments";

        private static string BuildIssueHistoryPath(IssueApiContext requestContext) => $"{BuildIssuePath(requestContext)}/history";

        /// <summary>
        /// Every automated task method shares this base and appends the task id and, where needed,
        /// an action segment such as start, complete or failed.
        /// </summary>
        private static string BuildAutomatedTaskBasePath(ProjectApiContext requestContext) =>
                $"{BuildProjectPath(requestContext)}/automatedtasks/publish";

        private static string BuildClashTestPath(ClashTestApiContext requestContext) =>
            $"{BuildProjectPath(requestContext)}/clashtests/{requestContext.TestId}";

        private static string BuildProjectClashTests(ProjectApiContext requestContext) =>
            $"{BuildProjectPath(requestContext)}/clashtests";

        /// <summary>
        /// Returns true once the authenticator has produced a new token. If the refresh throws
        /// RefreshTokenException, it logs the session out and returns false. Any other exception
        /// propagates to the caller.
        /// </summary>
        protected override async Task<bool> TryRefreshTokenOnUnauthorizedResponse()
        {
            try
            {
                // Try to refresh the token once when session has expired
                await authenticator.RefreshToken();
                return true;
            }
            catch (RefreshTokenException)
            {
                // Awaited before returning false, so the logout has finished by the time the
                // caller learns the refresh failed.
                await sessionManager.LogoutBecauseAuthenticationRequired();
                return false;
            }
        }

        /// <summary>
        /// Asks for projects of every status, then maps each API summary into the data-layer
        /// ProjectSummary type.
        /// </summary>
        public async Task<IEnumerable<PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary>> GetProjects(string selectedHubId)
        {
            var request = RestRequestFactory.Create($"{BuildHubKeyPath(selectedHubId)}/projects");
            request.AddQueryParameter("statusFilter", ProjectStatus.All.ToString());
            // Select is deferred, so the mapping runs each time the returned sequence is
            // enumerated, not when this method completes.
            return (await HandleCallAsync<IEnumerable<global::JalsaBex.Common.WebAPI.Models.Model.v2.ProjectSummary>>(request)).Data.Select(x =>
            {
                return new PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary
                {
                    Id = x.Id,
                    Name = x.Name,
                    ProjectStatus = ConvertProjectStatus(x.ProjectStatus)
                };
            });
        }

        /// <summary>
        /// Converts the API's status string into the enum. A null, empty, whitespace or unparseable
        /// value yields default(ProjectStatus) instead of throwing.
        /// </summary>
        private static ProjectStatus ConvertProjectStatus(string projectStatusInput)
        {
            if (string.IsNullOrWhiteSpace(projectStatusInput))
            {
                return default;
            }
            // The parse is case-sensitive. "All" maps to ProjectStatus.All, but "all" or "xyz"
            // falls back to the default value.
            return Enum.TryParse(projectStatusInput, out ProjectStatus value) ? value : default;
        }

        public async Task<IEnumerable<ProjectUser>> GetProjectUsersAsync(ProjectApiContext context)
        {
            var request = RestRequestFactory.Create(BuildProjectUsersPath(context));
            var response = await HandleCallAsync<IEnumerable<ProjectUser>>(request);

            return response.Data;
        }

        /// <summary>
        /// Sends a PATCH to the single-issue URL whose only payload is the archive flag. The
        /// response is awaited but its body is ignored.
        /// </summary>
        public async Task ArchiveIssue(IssueApiContext issueContext)
        {
            var request = RestRequestFactory.Create(BuildIssuePath(issueContext), RestMethod.Patch);

            IssuePatchArchive issueArchivePatch = new IssuePatchArchive()
            {
                ArchiveIssue = true
            };

            request.AddJsonBody(issueArchivePatch);
            await HandleCallAsync<ProjectUser>(request);
        }

        /// <summary>
        /// Same PATCH pattern as ArchiveIssue, but the caller's IssuePatchArchiveIssues body goes
        /// to the project-level archiveissues URL.
        /// </summary>
        public async Task BulkArchiveIssues(ProjectApiContext projectApiContext, IssuePatchArchiveIssues issuePatchArchiveIssue)
        {
            var request = RestRequestFactory.Create(BuildBulkArchiveIssuesPath(projectApiContext), RestMethod.Patch);

            request.AddJsonBody(issuePatchArchiveIssue);
            await HandleCallAsync<ProjectUser>(request);
        }

        /// <summary>
        /// Fetches one page of issue summaries. startRecord and returnCount select the window, sort
        /// is passed through, and each filter becomes its own query parameter.
        /// </summary>
        public async Task<IssuesListResult> GetIssues(ProjectApiContext projectApiContext, int startRecord, int returnCount, string sort, IssueFilterSummary filters)
        {
            var request = RestRequestFactory.Create(BuildIssuesPath(projectApiContext));

            request.AddQueryParameter("startRecord", startRecord.ToString());
            request.AddQueryParameter("returnCount", returnCount.ToString());
            request.AddQueryParameter("sort", sort);

            // IssueFilterSerializer flattens the filter object into key/value pairs, and each pair
            // becomes a separate query parameter.
            foreach (var filter in new IssueFilterSerializer().SerializeFilterForQueryParams(filters))
            {
                request.AddQueryParameter(filter.Key, filter.Value);
            }

            // Produces additionalIncludes=IssueType,Attachments, so each summary comes back with
            // its issue type and attachments.
            var additionalInclude = new[] { IssueAdditionalInclude.IssueType, IssueAdditionalInclude.Attachments };
            request.AddQueryParameter("additionalIncludes", string.Join(",", additionalInclude.Select(ai => ai.ToString())));

            var response = await HandleCallAsync<List<IssueSummary>>(request);

            // The counts come from the x-pagination response header, matched by name ignoring
            // case. First throws InvalidOperationException when no header has that name.
            var paginationInfo = JsonConvert.DeserializeObject<IssuesListPaginationInfo>((string)response.Headers.First(h => h.Name != null && h.Name.Equals("x-pagination", StringComparison.OrdinalIgnoreCase)).Value ?? "");

            // TotalCount, which fills UserProjectIssuesCount, and TotalProjectIssues are both
            // taken from the header, not from the length of the returned page.
            return new IssuesListResult { Issues = response.Data, UserProjectIssuesCount = paginationInfo.TotalCount, TotalProjectIssuesCount = paginationInfo.TotalProjectIssues };
        }

        /// <summary>
        /// GET to .../viewpoints/{viewpointId}/ElementsUrls under the issue.
        /// </summary>
        public async Task<ViewpointElementsUrls> GetViewpointElementsUrls(IssueApiContext context, int viewpointId)
        {
            var request = RestRequestFactory.Create(BuildIssueViewpointElementsUrlsPath(context, viewpointId));
            RestResponse<ViewpointElementsUrls> response = await HandleCallAsync<ViewpointElementsUrls>(request);
            return response.Data;
        }

        /// <summary>
        /// Sends one PATCH to the issues collection for a multi-issue edit, then passes the
        /// response to EnsureSuccess.
        /// </summary>
        public async Task ApplyIssueMultiEdit(ProjectApiContext projectApiContext, IssuesPatchInput issuesPatchInput)
        {
            var request = RestRequestFactory.Create(BuildIssuesPath(projectApiContext), RestMethod.Patch);

            request.AddJsonBody(issuesPatchInput);
            var response = await HandleCallAsync<object>(request);
            EnsureSuccess(response);
        }

        /// <summary>
        /// GETs a single clash test by TestId and deserializes the body as a list of per-issue
        /// statuses.
        /// </summary>
        public async Task<List<ClashIssueStatuses>> GetClashTestIssueStatuses(ClashTestApiContext clashApiContext)
        {
            var request = RestRequestFactory.Create(BuildClashTestPath(clashApiContext));
            var response = await HandleCallAsync<List<ClashIssueStatuses>>(request);
            return response.Data;
        }

        /// <summary>
        /// Product versions are read from a fixed v3 products route and are not scoped to any hub
        /// or project.
        /// </summary>
        public async Task<ProductVersionInformation> GetLatestProductVersion(string productId)
        {
            RestRequest request = RestRequestFactory.Create(BuildProductVersionPath(productId));
            var response = await HandleCallAsync<ProductVersionInformation>(request);
            return response.Data;
        }

        /// <summary>
        /// Sends the clash tests to the project-level clashtests URL in one PATCH.
        /// </summary>
        public async Task PatchClashTests(ProjectApiContext projectApiContext, global::JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest.ClashTest[] clashTests)
        {
            var request = RestRequestFactory.Create(BuildProjectClashTests(projectApiContext), RestMethod.Patch);

            // The anonymous wrapper makes the JSON body an object with a single clashTests
            // property holding the array.
            request.AddJsonBody(new { clashTests = clashTests });
            var response = await HandleCallAsync<object>(request);
            EnsureSuccess(response);
        }

        public async Task<global::JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest.ClashTest[]> GetClashTests(ProjectApiContext projectApiContext)
        {
            var request = RestRequestFactory.Create(BuildProjectClashTests(projectApiContext), RestMethod.Get);
            var response = await HandleCallAsync<List<global::JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest.ClashTest>>(request);
            // Copies the deserialized list into an array to match the return type.
            return response.Data.ToArray();
        }

        /// <summary>
        /// Validate runs before any request is built, so an invalid context fails without a network
        /// call.
        /// </summary>
        public async Task<IList<Attachment>> GetAttachmentsAsync(IssueApiContext requestContext)
        {
            requestContext.Validate();

            var request = RestRequestFactory.Create($"{BuildIssuePath(requestContext)}/attachments");
            var response = await HandleCallAsync<List<Attachment>>(request);

            return response.Data;
        }

        /// <summary>
        /// Posts a new viewpoint as multipart form data: one JSON part named viewpointInput plus
        /// the snapshot bytes as a JPEG file part.
        /// </summary>
        public async Task<ViewpointSummary> CreateViewpoint(IssueApiContext requestContext, ViewpointCreationDto viewpointDto)
        {
            RestRequest request = RestRequestFactory.Create($"{BuildIssuePath(requestContext)}/viewpoints", RestMethod.Post);
            // Forces a multipart body so the JSON part and the file part travel in one request.
            request.AlwaysMultipartFormData = true;

            request.AddParameter(new JsonParameter("viewpointInput", viewpointDto.Viewpoint));

            string nameOfViewpointImageFile = "viewpoint.jpg";
            // The form field name and the file name are both "viewpoint.jpg".
            request.AddFile(nameOfViewpointImageFile, viewpointDto.ViewpointSnapshot, nameOfViewpointImageFile, "image/jpeg");
            RestRequestFactory.AddOnBeforeRequestEvent(request);
            var response = await HandleCallAsync<ViewpointSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// Same multipart layout as CreateViewpoint, but sent as a PUT to the existing viewpoint's
        /// URL, taken from viewpointDto.ViewpointId.
        /// </summary>
        public async Task<ViewpointSummary> UpdateViewpoint(IssueApiContext requestContext, ViewpointUpdateDto viewpointDto)
        {
            RestRequest request = RestRequestFactory.Create($"{BuildIssuePath(requestContext)}/viewpoints/{viewpointDto.ViewpointId}", RestMethod.Put);
            request.AlwaysMultipartFormData = true;

            request.AddParameter(new JsonParameter("viewpointInput", viewpointDto.Viewpoint));

            string nameOfViewpointImageFile = "viewpoint.jpg";
            request.AddFile(nameOfViewpointImageFile, viewpointDto.ViewpointSnapshot, nameOfViewpointImageFile, "image/jpeg");

            RestRequestFactory.AddOnBeforeRequestEvent(request);
            var response = await HandleCallAsync<ViewpointSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// Creates an issue and all of its viewpoint images in one multipart POST to
        /// .../issues/full.
        /// </summary>
        public async Task<IssueModificationSummary> CreateIssue(ProjectApiContext requestContext, IssueCreationDto issueDto, string operationId)
        {
            // Each viewpoint needs exactly one image, because the images are matched to viewpoints
            // by position in the loop below. For example, 2 viewpoints with 3 snapshots throws
            // before anything is sent.
            if (issueDto.IssueSummary.Viewpoints.Count != issueDto.ViewpointsSnapshots.Count)
            {
                throw new InvalidOperationException($"Cannot create issue: Mismatch between the count of viewpoints metadata and the count of binary images provided.");
            }

            RestRequest request = RestRequestFactory.Create(BuildProjectPath(requestContext) + "/issues/full", RestMethod.Post);
            request.AlwaysMultipartFormData = true;

            request.AddParameter(new JsonParameter("issueinfo", issueDto.IssueSummary));

            // The form fields are named viewpoint_0, viewpoint_1 and so on. The i-th snapshot is
            // paired with the i-th entry of IssueSummary.Viewpoints, so both collections must
            // share the same order.
            for (int i = 0; i < issueDto.IssueSummary.Viewpoints.Count; i++)
            {
                var viewpointsImageFormFieldName = $"viewpoint_{i}";
                var imageBytes = issueDto.ViewpointsSnapshots.ElementAt(i);
                request.AddFile(viewpointsImageFormFieldName, imageBytes, viewpointsImageFormFieldName, "image/jpeg");
            }

            // With no viewpoints, an empty placeholder file is added so the multipart body always
            // carries at least one file part.
            if (request.Files.Count == 0)
            {
                request.AddFile("dummyfile", Array.Empty<byte>(), "dummy.file", "application/octet-stream");
            }

            RestRequestFactory.AddOnBeforeRequestEvent(request);

            // CancellationToken.None is passed, so this request cannot be cancelled once it has
            // started.
            var response = await HandleCallAsync<IssueModificationSummary>(request, cancelToken: CancellationToken.None);
            return response.Data;
        }

        /// <summary>
        /// Multipart POST to .../issues/{IssueId}/updatefull. It mirrors CreateIssue but sends only
        /// the viewpoints being updated.
        /// </summary>
        public async Task<IssueModificationSummary> UpdateIssue(ProjectApiContext requestContext, IssueUpdateDto issueDto, string operationId)
        {
            // The null-conditional makes a null ViewpointsSnapshots compare as null against an
            // int, which is never equal. A null collection therefore always throws, even when
            // ViewpointsToUpdate is empty.
            if (issueDto.IssueSummaryPropertiesWithViewpoints.ViewpointsToUpdate.Count != issueDto.ViewpointsSnapshots?.Count)
            {
                throw new InvalidOperationException($"Cannot update issue: Mismatch between the count of viewpoints metadata and the count of binary images provided.");
            }

            var url = $"{BuildProjectPath(requestContext)}/issues/{issueDto.IssueId}/updatefull";
            RestRequest request = RestRequestFactory.Create(url, RestMethod.Post);
            request.AlwaysMultipartFormData = true;

            request.AddParameter(new JsonParameter("issueinfo", issueDto.IssueSummaryPropertiesWithViewpoints));

            // Field names viewpoint_{i} line up with ViewpointsToUpdate by index, in the same way
            // as in CreateIssue.
            for (int i = 0; i < issueDto.IssueSummaryPropertiesWithViewpoints.ViewpointsToUpdate.Count; i++)
            {
                var viewpointsImageFormFieldName = $"viewpoint_{i}";
                var imageBytes = issueDto.ViewpointsSnapshots.ElementAt(i);
                request.AddFile(viewpointsImageFormFieldName, imageBytes, viewpointsImageFormFieldName, "application/octet-stream");
            }

            // Same placeholder rule as CreateIssue: it keeps a file part in the body when no
            // viewpoint image is sent.
            if (request.Files.Count == 0)
            {
                request.AddFile("dummyfile", Array.Empty<byte>(), "dummy.file", "application/octet-stream");
            }

            RestRequestFactory.AddOnBeforeRequestEvent(request);

            var response = await HandleCallAsync<IssueModificationSummary>(request, cancelToken: CancellationToken.None);
            return response.Data;
        }

        /// <summary>
        /// Uploads a zip file read from filePath to the project's clashes endpoint. Both the form
        /// field and the file name are the file's base name.
        /// </summary>
        public async Task<IssueWithClashCreationOutput> PublishIssuesWithClashes(ProjectApiContext requestContext, string filePath, CancellationToken cancellationToken)
        {
            var request = RestRequestFactory.Create(BuildProjectPath(requestContext) + "/clashes/", RestMethod.Post);

            request.AddFile(System.IO.Path.GetFileName(filePath), filePath, "application/zip");

            var response = await HandleCallAsync<IssueWithClashCreationOutput>(request, cancelToken: cancellationToken);
            return response.Data;
        }

        /// <summary>
        /// Publishes one issue with its clashes and viewpoints as a single JSON POST. It honours
        /// the caller's cancellation token.
        /// </summary>
        public async Task<IssueCreationOperationResult> PublishIssueWithClashes(ProjectApiContext requestContext, SingleIssueWithClashesAndViewpoints issueWithClashesAndViewpoints, CancellationToken cancellationToken)
        {
            var request = RestRequestFactory.Create(BuildProjectPath(requestContext) + "/clashes/single", RestMethod.Post);

            request.AddJsonBody(issueWithClashesAndViewpoints);
            var response = await HandleCallAsync<IssueCreationOperationResult>(request, cancelToken: cancellationToken);
            return response.Data;
        }

        /// <summary>
        /// Returns the names of the feature flags the server reports as enabled for the hub,
        /// optionally narrowed to one project.
        /// </summary>
        public async Task<ICollection<string>> GetFeatureFlags(string hubKey, int? projectId = null)
        {
            var request = RestRequestFactory.Create($"{BuildHubKeyPath(hubKey)}/featureflags");
            if (projectId != null)
            {
                // The projectId query parameter is only added when a project is given. Without it,
                // the request asks for the hub-level flags.
                request.AddOrUpdateParameter("projectId", projectId, ParameterType.QueryString, encode: true);
            }
            var response = await HandleCallAsync<Dictionary<string, bool>>(request);

            // Only keep features that are flagged as on
            var activeFeatures = response.Data
                .Where(kvp => kvp.Value)
                .Select(kvp => kvp.Key)
                .ToList();

            // Disabled flags are left out, so for {A:true, B:false} the result is ["A"].
            return activeFeatures;
        }

        /// <summary>
        /// GET to the model folders under the project's models path, after the context has been
        /// validated.
        /// </summary>
        public async Task<IList<Project3DModelFolderSummary>> GetProject3DModelsFolders(ProjectApiContext requestContext)
        {
            requestContext.Validate();

            var request = RestRequestFactory.Create($"{BuildIfcPath(requestContext)}/folders");

            var response = await HandleCallAsync<List<Project3DModelFolderSummary>>(request);
            return response.Data;
        }

        /// <summary>
        /// Each pending attachment becomes a binary file part named after its FileName and read
        /// from its FilePath. All of them go in one POST, which honours cancelToken.
        /// </summary>
        public async Task<IList<AttachmentUploadResult>> UploadAttachmentsAsync(IssueApiContext requestContext, ICollection<PendingAttachmentViewModel> attachments, CancellationToken cancelToken)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create($"{BuildIssuePath(requestContext)}/attachments", RestMethod.Post);

            foreach (PendingAttachmentViewModel attachment in attachments)
            {
                request.AddFile(attachment.FileName, attachment.FilePath, ContentType.Binary);
            }

            RestResponse<List<AttachmentUploadResult>> response = await HandleCallAsync<List<AttachmentUploadResult>>(request, cancelToken: cancelToken);
            return response.Data;
        }

        /// <summary>
        /// Uploads without metadata by delegating to the overload below with null.
        /// </summary>
        public async Task<Project3DModelSummaryExtended> UploadIfcAsync(ProjectApiContext requestContext, string name, Stream ifcFileStream, CancellationToken cancelToken)
        {
            return await UploadIfcAsync(requestContext, name, ifcFileStream, cancelToken, null);
        }

        /// <summary>
        /// Without metadata, the request carries only the model file. With metadata, the body is
        /// switched to multipart and a JSON part named modelMetadata is added before the file.
        /// </summary>
        public async Task<Project3DModelSummaryExtended> UploadIfcAsync(ProjectApiContext requestContext, string name, Stream ifcFileStream, CancellationToken cancelToken, Project3DModelInput modelMetadata)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create(BuildIfcPath(requestContext), RestMethod.Post);

            if (modelMetadata != null)
            {
                request.AlwaysMultipartFormData = true;
                request.AddParameter(new JsonParameter("modelMetadata", modelMetadata));
            }

            // The stream is attached through RestRequestFactory.AddFile, with name as the file
            // name.
            RestRequestFactory.AddFile(request, name, ifcFileStream);
            var response = await HandleCallAsync<Project3DModelSummaryExtended>(request, cancelToken: cancelToken);

            return response.Data;
        }

        /// <summary>
        /// PUTs a Project3DModelUpdate that sets only FolderId to the model's URL. A null folderId
        /// is sent as null in the body.
        /// </summary>
        public async Task Move3DModelToFolder(ProjectApiContext requestContext, int modelId, int? folderId)
        {
            var request = RestRequestFactory.Create($"{BuildIfcPath(requestContext)}/{modelId}", RestMethod.Put);

            var updateBody = new Project3DModelUpdate { FolderId = folderId };
            request.AddJsonBody(updateBody);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// Deletes one attachment. A 404 response becomes AttachmentNotFoundException, and any
        /// other response goes to EnsureSuccess.
        /// </summary>
        public async Task DeleteAttachmentAsync(IssueApiContext requestContext, int attachmentId)
        {
            requestContext.Validate();

            var issuePath = BuildIssuePath(requestContext);
            var request = RestRequestFactory.Create($"{issuePath}/attachments/{attachmentId}", RestMethod.Delete);
            // The third argument passed here is false, unlike the calls that use its default. The
            // response is then checked by hand below.
            var response = await HandleCallAsync<object>(request, CancellationToken.None, false);

            // The status is tested before EnsureSuccess, so callers get the specific
            // AttachmentNotFoundException for a missing attachment.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                throw new AttachmentNotFoundException();
            }

            EnsureSuccess(response);
        }

        /// <summary>
        /// Lists the extended summaries of all 3D models in the project after validating the
        /// context.
        /// </summary>
        public async Task<IList<Project3DModelSummaryExtended>> GetProject3DModelsSummary(ProjectApiContext requestContext)
        {
            requestContext.Validate();

            var request = RestRequestFactory.Create(BuildIfcPath(requestContext) ?? "");
            var response = await HandleCallAsync<List<Project3DModelSummaryExtended>>(request);
            return response.Data;
        }

        /// <summary>
        /// GET for one model's detail at .../models/{modelId}.
        /// </summary>
        public async Task<Project3DModelDetail> GetProject3DModel(ProjectApiContext requestContext, int modelId)
        {
            requestContext.Validate();

            var request = RestRequestFactory.Create($"{BuildIfcPath(requestContext)}/{modelId}");
            var response = await HandleCallAsync<Project3DModelDetail>(request);
            return response.Data;
        }

        /// <summary>
        /// Fetches many model details with one GET per id. The ids are taken in groups from
        /// Partition(10), and each group's requests run concurrently.
        /// </summary>
        public async Task<List<Project3DModelDetail>> GetProject3DModels(ProjectApiContext requestContext, IEnumerable<int> modelIds)
        {
            requestContext.Validate();

            var finalResult = new List<Project3DModelDetail>();
            foreach (var ids in modelIds.Partition(10))
            {
                var requests = new List<Task>();
                // A full group of 10 also waits on a Task.Delay of
                // MIN_DURATION_IN_MS_FOR_BATCH_CALLS, so that group lasts at least that long. For
                // example, 23 ids give groups of 10, 10 and 3, and only the first two are padded.
                if (ids.Count >= 10) requests.Add(Task.Delay(MIN_DURATION_IN_MS_FOR_BATCH_CALLS));
                foreach (var param in ids)
                {
                    var request = RestRequestFactory.Create($"{BuildIfcPath(requestContext)}/{param}");
                    requests.Add(HandleCallAsync<Project3DModelDetail>(request));
                }
                // All requests of the group, and the delay if there is one, must finish before the
                // next group starts.
                await Task.WhenAll(requests);
                // OfType drops the plain delay task and keeps only the typed request tasks. Their
                // results are already complete after WhenAll, so reading Result does not block.
                finalResult.AddRange(requests.OfType<Task<RestResponse<Project3DModelDetail>>>().Select(req => req.Result.Data));
            }
            return finalResult;
        }

        /// <summary>
        /// Uploads a revision without metadata by delegating to the overload below with null.
        /// </summary>
        public async Task<Project3DModelRevisionSummary> UploadIfcRevisionAsync(ProjectApiContext requestContext, string ifcFileName, Stream ifcFileStream, int project3DModelId, CancellationToken cancelToken)
        {
            return await UploadIfcRevisionAsync(requestContext, ifcFileName, ifcFileStream, project3DModelId, cancelToken, null);
        }

        /// <summary>
        /// Posts a new revision to .../models/{project3DModelId}/revisions. The multipart and
        /// metadata handling matches UploadIfcAsync, with the JSON part named revisionMetadata.
        /// </summary>
        public async Task<Project3DModelRevisionSummary> UploadIfcRevisionAsync(ProjectApiContext requestContext, string ifcFileName, Stream ifcFileStream, int project3DModelId, CancellationToken cancelToken, Project3DModelRevisionInput revisionMetadata)
        {
            requestContext.Validate();

            var ifcPath = BuildIfcPath(requestContext);
            var request = RestRequestFactory.Create($"{ifcPath}/{project3DModelId}/revisions", RestMethod.Post);

            if (revisionMetadata != null)
            {
                request.AlwaysMultipartFormData = true;
                request.AddParameter(new JsonParameter("revisionMetadata", revisionMetadata));
            }

            RestRequestFactory.AddFile(request, ifcFileName, ifcFileStream);
            var response = await HandleCallAsync<Project3DModelRevisionSummary>(request, cancelToken: cancelToken);

            return response.Data;
        }

        /// <summary>
        /// Sends the sheet metadata as a JSON part and the content as a file part named sheets.pdf
        /// in one multipart POST.
        /// </summary>
        public async Task<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project2DSheetSummary> UploadSheet2DAsync(ProjectApiContext requestContext, IEnumerable<Project2DSheetInput> sheetsMetadata, Stream sheetContentStream)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create(BuildSheetPath(requestContext), RestMethod.Post);
            request.AlwaysMultipartFormData = true;

            request.AddParameter(new JsonParameter("sheetsMetadata", sheetsMetadata));
            RestRequestFactory.AddFile(request, "sheets.pdf", sheetContentStream);

            var response = await HandleCallAsync<List<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project2DSheetSummary>>(request);
            // Only the first summary of the returned list is passed back, and an empty list makes
            // this indexer throw.
            return response.Data[0]; // we currently only support uploading one sheet at a time
        }

        /// <summary>
        /// Lists the project's sheets with additionalIncludes=FileSets, so each summary includes
        /// its file-set links.
        /// </summary>
        public async Task<IList<global::JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary>> GetSheetsWithFileSetAssociations(ProjectApiContext requestContext)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create($"{BuildSheetPath(requestContext)}");
            request.AddQueryParameter("additionalIncludes", $"{nameof(AdditionalInclude.FileSets)}");

            var response = await HandleCallAsync<IList<global::JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary>>(request);
            return response.Data;
        }

        /// <summary>
        /// GET for the revisions of one sheet at .../sheets/{sheetId}/revisions.
        /// </summary>
        public async Task<IList<Project2DSheetRevisionSummary>> GetSheetRevisions(int sheetId, ProjectApiContext requestContext)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create($"{BuildSheetRevisionPath(requestContext, sheetId)}");
            var response = await HandleCallAsync<IList<Project2DSheetRevisionSummary>>(request);
            return response.Data;
        }

        /// <summary>
        /// PATCHes the same revisions URL with the caller's patch body. The response body is
        /// ignored.
        /// </summary>
        public async Task ReplaceSheetFileSetAssociations(ProjectApiContext requestContext, int sheetId, ProjectSheetRevisionsPatchInput patch)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create($"{BuildSheetRevisionPath(requestContext, sheetId)}", RestMethod.Patch);
            request.AddJsonBody(patch);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// GET for the project's file sets at .../filesets.
        /// </summary>
        public async Task<IList<ProjectFileSetDetails>> GetFileSets(ProjectApiContext requestContext)
        {
            requestContext.Validate();

            RestRequest request = RestRequestFactory.Create($"{BuildProjectFileSetsPath(requestContext)}");
            var response = await HandleCallAsync<IList<ProjectFileSetDetails>>(request);
            return response.Data;
        }

        /// <summary>
        /// Reads one publish task, addressed by AutomatedTaskId under the automated task base path.
        /// </summary>
        public async Task<PublishAutomatedTask> GetPublishTask(AutomatedTaskApiContext apiContext)
        {
            var automatedTaskBasePath = BuildAutomatedTaskBasePath(apiContext);
            var request = RestRequestFactory.Create($"{automatedTaskBasePath}/{apiContext.AutomatedTaskId}");
            var response = await HandleCallAsync<PublishAutomatedTask>(request);
            return response.Data;
        }

        /// <summary>
        /// POSTs the task definition to the base path. The response is deserialized into whichever
        /// AutomatedTask subtype the caller names as TResult.
        /// </summary>
        public async Task<TResult> CreateAutomatedTask<TResult>(ProjectApiContext apiContext, CreateIfcPublishTask taskToCreate) where TResult : AutomatedTask, new()
        {
            var request = RestRequestFactory.Create($"{BuildAutomatedTaskBasePath(apiContext)}", RestMethod.Post);

            request.AddJsonBody(taskToCreate);
            var response = await HandleCallAsync<TResult>(request);
            return response.Data;
        }

        /// <summary>
        /// POSTs with no body to .../{AutomatedTaskId}/start.
        /// </summary>
        public async Task StartPublishTask(AutomatedTaskApiContext automatedTaskApi)
        {
            var automatedTaskBasePath = BuildAutomatedTaskBasePath(automatedTaskApi);
            var request = RestRequestFactory.Create($"{automatedTaskBasePath}/{automatedTaskApi.AutomatedTaskId}/start", RestMethod.Post);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// POSTs the history entry data to .../{AutomatedTaskId}/complete.
        /// </summary>
        public async Task CompletePublishTask(AutomatedTaskApiContext context, AutomatedTaskHistoryEntryWithUpdateInput data)
        {
            var request = RestRequestFactory.Create($"{BuildAutomatedTaskBasePath(context)}/{context.AutomatedTaskId}/complete", RestMethod.Post);

            request.AddJsonBody(data);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// POSTs the history data to .../{AutomatedTaskId}/failed.
        /// </summary>
        public async Task PublishFailedTask(AutomatedTaskApiContext apiContext, AutomatedTaskHistoryData data)
        {
            var automatedTaskBasePath = BuildAutomatedTaskBasePath(apiContext);
            var request = RestRequestFactory.Create($"{automatedTaskBasePath}/{apiContext.AutomatedTaskId}/failed", RestMethod.Post);

            request.AddJsonBody(data);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// DELETE on the task's URL. The response body is ignored.
        /// </summary>
        public async Task DeleteTask(AutomatedTaskApiContext automatedTask)
        {
            var automatedTaskBasePath = BuildAutomatedTaskBasePath(automatedTask);
            var request = RestRequestFactory.Create($"{automatedTaskBasePath}/{automatedTask.AutomatedTaskId}", RestMethod.Delete);
            await HandleCallAsync<object>(request);
        }

        /// <summary>
        /// The add-in type is written into the path string as a query value using the enum's
        /// ToString(), instead of through AddQueryParameter.
        /// </summary>
        public async Task<global::JalsaBex.Common.WebAPI.Models.Model.v3.UserDetailWithAddinSettings> GetUserInfoWithAddinSettings(string hubKey, SettingsAddinType type)
        {
            var request = RestRequestFactory.Create($"{BuildHubKeyPath(hubKey)}/user_profile?addinType={type}");
            var response = await HandleCallAsync<global::JalsaBex.Common.WebAPI.Models.Model.v3.UserDetailWithAddinSettings>(request);
            return response.Data;
        }

        /// <summary>
        /// Hub listing always uses the v3 route, whatever version a context might carry.
        /// </summary>
        public async Task<IEnumerable<HubDetail>> GetHubList()
        {
            var request = RestRequestFactory.Create($"{ApiVersion.v3}/hubs");
            var response = await HandleCallAsync<IEnumerable<HubDetail>>(request);
            return response.Data;
        }

        /// <summary>
        /// Adds a user to a hub from an anonymous JSON body holding the email and hub role, and
        /// returns the created HubUser.
        /// </summary>
        public async Task<HubUser> CreateHubUser(string hubId, string userEmail, HubRole hubRole)
        {
            var request = RestRequestFactory.Create($"{ApiVersion.v3}/hubs/{hubId}/users", RestMethod.Post);
            request.AddJsonBody(new { Email = userEmail, HubRole = hubRole });
            var response = await HandleCallAsync<HubUser>(request);
            return response.Data;
        }

        /// <summary>
        /// Removes a hub user by numeric id. The response body is ignored.
        /// </summary>
        public async Task DeleteHubUser(string hubId, int userId)
        {
            var request = RestRequestFactory.Create($"{ApiVersion.v3}/hubs/{hubId}/users/{userId}", RestMethod.Delete);
            await HandleCallAsync<object>(request);
        }

        public async Task<IEnumerable<HubUser>> GetHubUsers(string hubId)
        {
            var request = RestRequestFactory.Create($"{ApiVersion.v3}/hubs/{hubId}/users");
            var response = await HandleCallAsync<IEnumerable<HubUser>>(request);
            return response.Data;
        }

        /// <summary>
        /// Adds an existing user to a project with a role. The response is deserialized as a v2
        /// ProjectSummary.
        /// </summary>
        public async Task<global::JalsaBex.Common.WebAPI.Models.Model.v2.ProjectSummary> CreateProjectUser(string hubId, int projectId, int userId, ProjectRole projectRole)
        {
            var request = RestRequestFactory.Create($"{ApiVersion.v3}/hubs/{hubId}/projects/{projectId}/users", RestMethod.Post);
            request.AddJsonBody(new { UserId = userId, ProjectRole = projectRole });
            var response = await HandleCallAsync<global::JalsaBex.Common.WebAPI.Models.Model.v2.ProjectSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// GETs the project root path itself, which returns the v3 ProjectDetail.
        /// </summary>
        public async Task<ProjectDetail> GetProjectDetails(ProjectApiContext requestContext)
        {
            var request = RestRequestFactory.Create($"{BuildProjectPath(requestContext)}");
            var response = await HandleCallAsync<ProjectDetail>(request);
            return response.Data;
        }

        /// <summary>
        /// GETs the project's issue statuses from .../status.
        /// </summary>
        public async Task<List<ProjectIssueStatus>> GetAllProjectStatuses(ProjectApiContext requestContext)
        {
            var request = RestRequestFactory.Create($"{BuildProjectPath(requestContext)}/status");
            var response = await HandleCallAsync<List<ProjectIssueStatus>>(request);
            return response.Data;
        }

        /// <summary>
        /// GETs the user's issue filter templates from .../issuefiltertemplate.
        /// </summary>
        public async Task<List<UserTemplateDetail>> GetAllUserTemplates(ProjectApiContext requestContext)
        {
            var request = RestRequestFactory.Create($"{BuildProjectPath(requestContext)}/issuefiltertemplate");
            var response = await HandleCallAsync<List<UserTemplateDetail>>(request);
            return response.Data;
        }

        /// <summary>
        /// PUTs the settings to the hub-key user_addin_settings route and returns the stored
        /// settings the server sends back.
        /// </summary>
        public async Task<UserAddinSettings> SaveUserAddinSettings(HubApiContext hubApiContext, UserAddinSettings data)
        {
            var request = RestRequestFactory.Create($"{BuildHubKeyPath(hubApiContext.HubKey)}/user_addin_settings", RestMethod.Put);
            request.AddJsonBody(data);
            var response = await HandleCallAsync<UserAddinSettings>(request);
            return response.Data;
        }

        /// <summary>
        /// Each team id is added as its own teamId parameter on this GET. For example, [3, 5]
        /// produces teamId=3&amp;teamId=5.
        /// </summary>
        public async Task<List<UserSummary>> GetUsersForTeams(ProjectApiContext requestContext, List<int> teamsId)
        {
            var request = RestRequestFactory.Create($"{BuildProjectPath(requestContext)}/teams/users");
            foreach (var teamId in teamsId)
            {
                request.AddParameter("teamId", teamId);
            }

            var response = await HandleCallAsync<List<UserSummary>>(request);
            return response.Data;
        }

        /// <summary>
        /// GET for the full detail of the issue in the context.
        /// </summary>
        public async Task<IssueDetail> GetIssueDetail(IssueApiContext requestContext)
        {
            var request = RestRequestFactory.Create($"{BuildIssuePath(requestContext)}");
            var response = await HandleCallAsync<IssueDetail>(request);
            return response.Data;
        }

        /// <summary>
        /// POSTs the comment as JSON to .../issues/{IssueId}/comments.
        /// </summary>
        public async Task<CommentSummary> CreateIssueComment(IssueApiContext requestContext, IssueCommentInput comment)
        {
            var request = RestRequestFactory.Create($"{BuildIssueCommentPath(requestContext)}", RestMethod.Post);

            request.AddJsonBody(comment);
            var response = await HandleCallAsync<CommentSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// A null viewpointId creates a viewpoint with a POST, and a value replaces that viewpoint
        /// with a PUT. Both send a JSON viewpointInput part and an image part named
        /// viewpoint_image.
        /// </summary>
        public async Task<ViewpointSummary> CreateOrUpdateIssueViewpoint(IssueApiContext requestContext, int? viewpointId, ViewpointInput viewpointInput, byte[] imageData, string imageExtension)
        {
            var path = BuildIssueViewpointPath(requestContext, viewpointId);
            const string controlName = "viewpoint_image";
            // The MIME type is looked up from "viewpoint_image" plus the extension, so the
            // extension must include its dot. For example, ".png" gives "viewpoint_image.png".
            var mimeType = MimeMapping.MimeUtility.GetMimeMapping(controlName + imageExtension);

            var request = RestRequestFactory.Create(path, viewpointId == null ? RestMethod.Post : RestMethod.Put);
            request.AlwaysMultipartFormData = true;
            request.AddParameter(new JsonParameter("viewpointInput", viewpointInput));
            request.AddFile(controlName, imageData, controlName, mimeType);
            RestRequestFactory.AddOnBeforeRequestEvent(request);
            var response = await HandleCallAsync<ViewpointSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// POSTs the comment as JSON to the comments URL of the given viewpoint.
        /// </summary>
        public async Task<CommentSummary> CreateViewpointComment(IssueApiContext requestContext, int viewpointId, IssueCommentInput comment)
        {
            var request = RestRequestFactory.Create($"{BuildIssueViewpointCommentPath(requestContext, viewpointId)}", RestMethod.Post);

            request.AddJsonBody(comment);
            var response = await HandleCallAsync<CommentSummary>(request);
            return response.Data;
        }

        /// <summary>
        /// GET for the issue's change history at .../history.
        /// </summary>
        public async Task<IssueHistory> GetIssueHistory(IssueApiContext requestContext)
        {
            var request = RestRequestFactory.Create($"{BuildIssueHistoryPath(requestContext)}");
            var response = await HandleCallAsync<IssueHistory>(request);
            return response.Data;
        }
    }
}
