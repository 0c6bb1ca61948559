/*
 * Runs the add-in's client against a replacement Web API, with one test for each job. Each test
 * starts a fresh server in a using block, so no state carries from one test to the next. It then
 * signs in or selects a project, drives client calls, and checks both the returned data and how
 * server refusals surface as exceptions. NewIssue and Publish are shared helpers: NewIssue builds
 * a creation DTO with one viewpoint and its snapshot, and Publish sends any mix of creation and
 * update DTOs through IssuePublisher. The class belongs to an xUnit collection, so its tests do
 * not run in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Serialization.XML;
using Xunit;
using WcfClipMode = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewpointClipMode;

namespace JalsaBex.Tests.AddinsCommon
{
    /// <summary>The client's jobs against the replacement Web API, one test a job.</summary>
    [Collection(AddinSettingsCollection.Name)]
    public class WebApiJobTests
    {
        /// <summary>
        /// Status ids for the server's project, which HubsAndProjects checks come back in this
        /// order.
        /// </summary>
        private const int Open = 101, InProgress = 102, Closed = 103;
        /// <summary>
        /// Snapshot bytes sent with the created viewpoints; the image tests compare the downloaded
        /// bytes against this array.
        /// </summary>
        private static readonly byte[] Image = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };

        /// <summary>
        /// Each issue gets one viewpoint whose view unique id is a fresh GUID, and the snapshot
        /// list holds one image for that viewpoint.
        /// </summary>
        private static IssueCreationDto NewIssue(string title, int statusId = Open) => new IssueCreationDto
        {
            IssueSummary = new IssueSummaryInputFull
            {
                Title = title,
                StatusId = statusId,
                TypeId = 113,
                Source = IssueCreationSource.Revit,
                Viewpoints = new List<ViewpointInput> { new ViewpointInput { ViewName = "Level 1", ViewUniqueId = Guid.NewGuid().ToString() } },
            },
            ViewpointsSnapshots = new List<byte[]> { Image },
        };

        /// <summary>
        /// Uses the object count as the total, a "{0}/{1}" progress format and no cancellation;
        /// tests take the ids of the returned summaries to build issue contexts.
        /// </summary>
        private static async Task<List<IssueModificationSummary>> Publish(ReplacementWebApi api, params object[] issues) =>
            await new IssuePublisher(api.Addin.Client, api.Contexts).PublishIssues(issues, issues.Length, new Progress<ReportProgress>(), CancellationToken.None, "{0}/{1}");

        [Fact]
        public async Task SignIn_ThroughTheBrowser_ThenRefreshRotatesTheTokens()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SignInAsync();
                var cache = api.Addin.CredentialCache;
                // Keeps the first refresh token so the test can check that the tokens rotate and
                // that the old token is then refused.
                var firstRefreshToken = cache.RefreshToken;

                Assert.Equal("jane.doe@example.com", cache.Username);
                Assert.Single(await api.Addin.Client.GetHubList(), h => h.Id == ReplacementWebApi.Hub);

                // Refreshing replaces the tokens in the shared cache, so the next assertion sees a
                // different refresh token, and the hub list still loads with the new tokens.
                await api.Addin.Authenticator.RefreshToken();

                Assert.NotEqual(firstRefreshToken, cache.RefreshToken);
                Assert.Single(await api.Addin.Client.GetHubList());
                // The used refresh token must now be rejected; any exception type passes, because
                // the test checks only that the call fails.
                await Assert.ThrowsAnyAsync<Exception>(() => api.Addin.TokenRefreshService.RequestToken(firstRefreshToken, "Tests"));
            }
        }

        [Fact]
        public async Task HubsAndProjects_SelectedProjectGivesItsDetails()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                // Makes a project current so that api.Contexts can build project and issue
                // contexts from it.
                await api.SelectProjectAsync();

                var details = await api.Addin.Client.GetProjectDetails(api.Contexts.CreateProjectApiContext());
                var statuses = await api.Addin.Client.GetAllProjectStatuses(api.Contexts.CreateProjectApiContext());

                Assert.Equal(ReplacementWebApi.ProjectId, details.Id);
                // The statuses must come back as exactly these three ids, in this order.
                Assert.Equal(new[] { Open, InProgress, Closed }, statuses.Select(s => s.Id));
                Assert.Contains("UnlinkedIssues", await api.Addin.Client.GetFeatureFlags(ReplacementWebApi.Hub));
            }
        }

        [Fact]
        public async Task Permissions_ComeFromTheHubsDataCentreByProjectRole()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                // Builds the permission client from the add-in's configuration, authenticator and
                // reference, plus the server's selection.
                var client = new NkPermissionClient(api.Addin.Configuration, api.Addin.Authenticator, api.Selection, api.Addin.Reference);

                var admin = await client.GetPermissionsAsync(ReplacementWebApi.Hub, ReplacementWebApi.ProjectId, "jane.doe@example.com");
                // Looks up the user key "3", which must get view rights only, while the signed-in
                // user also gets archive rights.
                var reader = await client.GetPermissionsAsync(ReplacementWebApi.Hub, ReplacementWebApi.ProjectId, "3");

                Assert.Contains("can_archive_issue", admin.ActivityCenters.Single(a => a.ActivityCenter == ActivityCenter.Issue).Capabilities);
                Assert.Equal(new[] { "can_view_issue" }, reader.ActivityCenters.Single(a => a.ActivityCenter == ActivityCenter.Issue).Capabilities);
            }
        }

        [Fact]
        public async Task UnpaidHub_IsRefusedUntilItsSubscriptionIsActive()
        {
            using (var api = await ReplacementWebApi.StartAsync(paid: false))
            {
                await api.SignInAsync();

                // The hub is still listed; the refusal comes only when its projects are requested,
                // as ApiExpiredSubscriptionException.
                Assert.Single(await api.Addin.Client.GetHubList());
                await Assert.ThrowsAsync<ApiExpiredSubscriptionException>(() => api.Addin.Client.GetProjects(ReplacementWebApi.Hub));
            }
        }

        [Fact]
        public async Task IssueList_FiltersSortsAndPages()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                // Publishes three issues: two Open and one Closed.
                await Publish(api, NewIssue("First"), NewIssue("Second"), NewIssue("Third", Closed));

                // Requests page 0 with a page size of 1, sorted by descending Number and filtered
                // to Open. Of the two Open issues, First and Second, Second comes first.
                var page = await api.Addin.Client.GetIssues(api.Contexts.CreateProjectApiContext(), 0, 1, "-Number",
                                                            new IssueFilterSummary { StatusIds = new List<int> { Open } });

                Assert.Equal("Second", page.Issues.Single().Title);
                // The user count is the filtered match count (2), while the total counts all three
                // issues, whatever the filter or page size.
                Assert.Equal(2, page.UserProjectIssuesCount);
                Assert.Equal(3, page.TotalProjectIssuesCount);
            }
        }

        [Fact]
        public async Task CreateIssue_StoresItsViewpointImage()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();

                var created = (await Publish(api, NewIssue("Duct clash"))).Single();
                var issue = await api.Addin.Client.GetIssueDetail(api.Contexts.CreateIssueContext(created.Id));

                Assert.Equal("Duct clash", issue.Title);
                // Downloads the image with a plain HTTP client from the URL the issue gives, and
                // checks the stored bytes equal the snapshot that was sent.
                Assert.Equal(Image, await api.Browser.GetByteArrayAsync(issue.Viewpoints.Single().Image.Url));
            }
        }

        [Fact]
        public async Task EditIssue_ChangesItsPropertiesAndAddsAViewpoint()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var created = (await Publish(api, NewIssue("Duct clash"))).Single();

                // An update DTO goes through the same publisher. The view names checked below show
                // that the viewpoint entry with Id -1 becomes a second viewpoint rather than a
                // change to Level 1.
                await Publish(api, new IssueUpdateDto
                {
                    IssueId = created.Id,
                    IssueSummaryPropertiesWithViewpoints = new IssueInputUpdateFull
                    {
                        IssueProperties = new IssueSummaryUpdateInput { Title = "Duct clash, level 2", StatusId = InProgress },
                        ViewpointsToUpdate = new List<ViewpointIssueUpdateInput> { new ViewpointIssueUpdateInput { Id = -1, ViewName = "Level 2" } },
                    },
                    ViewpointsSnapshots = new List<byte[]> { Image },
                });
                var issue = await api.Addin.Client.GetIssueDetail(api.Contexts.CreateIssueContext(created.Id));
                var history = await api.Addin.Client.GetIssueHistory(api.Contexts.CreateIssueContext(created.Id));

                Assert.Equal("Duct clash, level 2", issue.Title);
                Assert.Equal(InProgress, issue.Status.Id);
                Assert.Equal(new[] { "Level 1", "Level 2" }, issue.Viewpoints.Select(v => v.ViewName).OrderBy(n => n));
                // The history must hold at least one UpdateIssue change set.
                Assert.Contains(history.ChangeSets, c => c.ChangeType == ChangeType.UpdateIssue);
            }
        }

        [Fact]
        public async Task Comments_OnTheIssueAndOnItsViewpoint()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var context = api.Contexts.CreateIssueContext((await Publish(api, NewIssue("Duct clash"))).Single().Id);
                // The single viewpoint created by NewIssue is the target of the viewpoint comment.
                var viewpointId = (await api.Addin.Client.GetIssueDetail(context)).Viewpoints.Single().Id;

                await api.Addin.Client.CreateIssueComment(context, new IssueCommentInput { Comment = "Moved the duct." });
                await api.Addin.Client.CreateViewpointComment(context, viewpointId, new IssueCommentInput { Comment = "Seen here." });
                var issue = await api.Addin.Client.GetIssueDetail(context);

                // Issue comments and viewpoint comments are kept apart: each list holds only its
                // own comment.
                Assert.Equal("Moved the duct.", issue.IssueComments.Single().Comment);
                Assert.Equal("Seen here.", issue.Viewpoints.Single().Comments.Single().Comment);
            }
        }

        [Fact]
        public async Task Attachments_ListedThenDeleted()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var context = api.Contexts.CreateIssueContext((await Publish(api, NewIssue("Duct clash"))).Single().Id);
                // UploadAttachmentsAsync takes PendingAttachmentViewModel, a WPF type Mono cannot load: the file goes up as the web site sends it.
                var upload = new HttpRequestMessage(HttpMethod.Post, $"{api.BaseUrl}v3/hubs/{ReplacementWebApi.Hub}/projects/{ReplacementWebApi.ProjectId}/issues/{context.IssueId}/attachments")
                {
                    Content = new MultipartFormDataContent { { new StringContent("clash report"), "report.txt", "report.txt" } },
                };
                // This request bypasses the client, so the client's current access token is added
                // by hand.
                upload.Headers.Authorization = new AuthenticationHeaderValue("Bearer", api.Addin.CredentialCache.AccessToken);
                (await api.Browser.SendAsync(upload)).EnsureSuccessStatusCode();

                var attachment = (await api.Addin.Client.GetAttachmentsAsync(context)).Single();
                // The attachment URL serves the uploaded text back unchanged.
                Assert.Equal("clash report", await api.Browser.GetStringAsync(attachment.Url));

                await api.Addin.Client.DeleteAttachmentAsync(context, attachment.Id);

                Assert.Empty(await api.Addin.Client.GetAttachmentsAsync(context));
                // Deleting the same attachment again surfaces as AttachmentNotFoundException.
                await Assert.ThrowsAsync<AttachmentNotFoundException>(() => api.Addin.Client.DeleteAttachmentAsync(context, attachment.Id));
            }
        }

        [Fact]
        public async Task Viewpoints_AddThenUpdate()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var context = api.Contexts.CreateIssueContext((await Publish(api, NewIssue("Duct clash"))).Single().Id);

                // CreateViewpoint returns the new viewpoint, and the update then targets its id.
                var added = await api.Addin.Client.CreateViewpoint(context, new ViewpointCreationDto { Viewpoint = new ViewpointInput { ViewName = "Section A" }, ViewpointSnapshot = Image });
                var updated = await api.Addin.Client.UpdateViewpoint(context, new ViewpointUpdateDto { ViewpointId = added.Id, Viewpoint = new ViewpointInput { ViewName = "Section B" }, ViewpointSnapshot = Image });

                // The update keeps the id and renames the viewpoint in place, so the issue still
                // has exactly two viewpoints.
                Assert.Equal(added.Id, updated.Id);
                Assert.Equal(new[] { "Level 1", "Section B" }, (await api.Addin.Client.GetIssueDetail(context)).Viewpoints.Select(v => v.ViewName).OrderBy(n => n));
            }
        }

        [Fact]
        public async Task ViewpointElements_ComeBackInTheFormTheViewpointReads()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var context = api.Contexts.CreateIssueContext((await Publish(api, NewIssue("Duct clash"))).Single().Id);
                // Local helper that puts one element, by IfcGuid, into a model whose file name and
                // document GUID come from one key; for example, "arch" gives arch.rvt and arch.
                Element InModel(string id, string document) => new Element { IfcGuid = id, Filename = document + ".rvt", DocumentGuid = document };
                // The view state hides elements in two models, hides one whole model, and selects
                // one element by its authoring tool id.
                var state = new ViewpointViewStateDetail
                {
                    HiddenElements = new List<Element> { InModel("1hid", "arch"), InModel("2hid", "arch"), InModel("3hid", "mep") },
                    HiddenModels = new List<ModelElement> { new ModelElement { ModelName = "site.rvt", ModelGuid = "site" } },
                    SelectedElements = new List<Element> { new Element { AuthoringToolId = "4711", Filename = "arch.rvt", DocumentGuid = "arch" } },
                };
                var viewpoint = await api.Addin.Client.CreateViewpoint(context, new ViewpointCreationDto { Viewpoint = new ViewpointInput { ViewName = "A", ViewpointViewState = state }, ViewpointSnapshot = Image });

                // The server answers with download URLs rather than the element lists themselves.
                var urls = await api.Addin.Client.GetViewpointElementsUrls(context, viewpoint.Id);
                // Each URL gives a compressed data-contract payload, which is read back with the
                // serializer for its info type.
                var hidden = new CompressedDataContractSerializer<HiddenElementsInfo>().Deserialize(await NetUtils.DownloadBytesAsync(urls.HiddenElementsUrl)).HiddenElements;
                var selected = new CompressedDataContractSerializer<SelectedElementsInfo>().Deserialize(await NetUtils.DownloadBytesAsync(urls.SelectedElementsUrl)).SelectedElements;

                // Hidden elements come back grouped by document: arch holds 1hid and 2hid, and mep
                // holds 3hid. The hidden site model becomes an entry with no element ids and
                // IsModelHidden true, which is why there are two spaces before True.
                Assert.Equal(new[] { "arch.rvt arch 1hid,2hid False", "mep.rvt mep 3hid False", "site.rvt site  True" },
                    hidden.Select(d => $"{d.DocumentId.Filename} {d.DocumentId.Guid} {string.Join(",", d.ElementsId)} {d.IsModelHidden}"));
                // The selected element's id comes from its AuthoringToolId, since it has no
                // IfcGuid.
                Assert.Equal("arch 4711", $"{selected.Single().DocumentId.Guid} {selected.Single().ElementsId.Single()}");
            }
        }

        [Fact]
        public async Task ViewStates_ComeBackInTheIssueListAsThePanelMapsThem()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var context = api.Contexts.CreateIssueContext((await Publish(api, NewIssue("Duct clash"))).Single().Id);
                // One clipping plane at (1, 2, 3) pointing down the Z axis.
                var planes = new ViewpointViewStateDetail { ClipMode = ViewpointClipMode.ClippingPlanes, ClippingPlanes = new List<ClippingPlane> { new ClippingPlane { Location = new Point3D(1, 2, 3), Direction = new Point3D(0, 0, -1) } } };
                var box = new ViewpointViewStateDetail { ClipMode = ViewpointClipMode.SectionBox, SectionBox = new SectionBox { Center = new Point3D(4, 5, 6), Rotation = new Point3D(0, 0, 0), Size = new Point3D(1, 1, 1) } };
                await api.Addin.Client.CreateViewpoint(context, new ViewpointCreationDto { Viewpoint = new ViewpointInput { ViewName = "Planes", ViewpointViewState = planes }, ViewpointSnapshot = Image });
                await api.Addin.Client.CreateViewpoint(context, new ViewpointCreationDto { Viewpoint = new ViewpointInput { ViewName = "Box", ViewpointViewState = box }, ViewpointSnapshot = Image });

                var listed = await api.Addin.Client.GetIssues(api.Contexts.CreateProjectApiContext(), 0, 10, "-Number", new IssueFilterSummary());
                // Maps the listed issue with the WCF-compatibility conversion, passing an empty
                // status list, and keys the viewpoints by view name.
                var states = listed.Issues.Single().ToIssueWcfCompatibility(new List<ProjectIssueStatus>()).Viewpoints.ToDictionary(v => v.Viewpoint.ViewName, v => v.Viewpoint.ViewState);

                Assert.Equal(WcfClipMode.ClipPlanes, states["Planes"].ClipMode);
                Assert.Equal("1 2 3", string.Join(" ", states["Planes"].ClipPlanes.Select(p => $"{p.Location.X} {p.Location.Y} {p.Location.Z}")));
                // A view clipped by planes still carries a section box, but its centre and size
                // are zero.
                Assert.True(states["Planes"].SectionBox.Center.IsZero && states["Planes"].SectionBox.Size.IsZero);
                Assert.Equal(WcfClipMode.Box, states["Box"].ClipMode);
                // Z of the box centre (4, 5, 6) shows the box values survive the mapping.
                Assert.Equal(6, states["Box"].SectionBox.Center.Z);
            }
        }

        [Fact]
        public async Task MultiEditThenArchive_ChangesAllSelectedIssuesThenHidesThem()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var ids = (await Publish(api, NewIssue("One"), NewIssue("Two"), NewIssue("Three"))).Select(i => i.Id).ToArray();
                // A JSON Patch with one replace on StatusId; only its Operations are sent,
                // together with the issue ids.
                var patch = new Marvin.JsonPatch.JsonPatchDocument<IssuesMultiEditInfoPatch>();
                patch.Replace(p => p.StatusId, Closed);

                await api.Addin.Client.ApplyIssueMultiEdit(api.Contexts.CreateProjectApiContext(), new IssuesPatchInput { IssueIds = ids, Operations = patch.Operations });

                foreach (var id in ids)
                {
                    Assert.Equal(Closed, (await api.Addin.Client.GetIssueDetail(api.Contexts.CreateIssueContext(id))).Status.Id);
                }

                // Archives the first issue alone and the other two in one bulk call, so both
                // routes are covered.
                await api.Addin.Client.ArchiveIssue(api.Contexts.CreateIssueContext(ids[0]));
                await api.Addin.Client.BulkArchiveIssues(api.Contexts.CreateProjectApiContext(), new JalsaBex.Common.WebAPI.Models.Model.v3.Issue.IssuePatchArchiveIssues { IssuesIds = ids.Skip(1).ToArray() });

                // Asking for an archived issue's details fails as ApiException, with the
                // deleted-or-archived resource text as its message.
                var archived = await Assert.ThrowsAsync<ApiException>(() => api.Addin.Client.GetIssueDetail(api.Contexts.CreateIssueContext(ids[2])));
                Assert.Equal(PriraTix.JalsaBex.Addins.Common.Properties.Resources.Error_IssueDeletedOrArchived, archived.Message);
                // With all three issues archived, the unfiltered list is empty.
                Assert.Empty((await api.Addin.Client.GetIssues(api.Contexts.CreateProjectApiContext(), 0, 10, "+Number", new IssueFilterSummary())).Issues);
            }
        }

        [Fact]
        public async Task IfcUpload_NewModelInItsFolderThenARevision()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                // A unique temporary folder, deleted in the finally block even when an assertion
                // fails.
                var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                File.WriteAllText(Path.Combine(directory, "Tower.ifc"), "ISO-10303-21;");
                var ifc = new IfcFileInfo(null, directory, "Tower.ifc");
                var uploader = new IfcUploader(api.Addin.Client, api.Contexts);
                try
                {
                    // The first upload creates a model in folder 191, and the revision upload then
                    // targets its ProjectModelId.
                    var model = await uploader.UploadIfc(new PublishableIfc(ifc, new IfcUploadSettings(IfcUploadOption.NewModel, new List<int>(), 191)));
                    await uploader.UploadIfc(new PublishableIfc(ifc, new IfcUploadSettings(IfcUploadOption.NewRevision, null, null, model.ProjectModelId)));
                    var stored = await api.Addin.Client.GetProject3DModel(api.Contexts.CreateProjectApiContext(), model.ProjectModelId.Value);

                    // The model takes its name from the file, without the extension.
                    Assert.Equal("Tower", stored.Name);
                    Assert.Equal(191, stored.Folder.Id);
                    // Two revisions: the new model's first one plus the revision added to it.
                    Assert.Equal(2, stored.Revisions.Count());
                    // A revision for model id 999 surfaces as PublishException from the uploader.
                    await Assert.ThrowsAsync<PublishException>(() => uploader.UploadIfc(new PublishableIfc(ifc, new IfcUploadSettings(IfcUploadOption.NewRevision, null, null, 999))));
                }
                finally
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        [Fact]
        public async Task AutomatedTask_CreateStartCompleteDelete()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                // Creates a daily task that starts at 22:00 today, and reads it back as the type
                // given by the generic parameter.
                var task = await api.Addin.Client.CreateAutomatedTask<PublishAutomatedTask>(api.Contexts.CreateProjectApiContext(), new CreateIfcPublishTask
                {
                    Name = "Nightly IFC",
                    TaskType = TaskType.PublishRevit,
                    Frequency = FrequencyType.Daily,
                    GeneralConfig = "{}",
                    IfcConfig = "{}",
                    DailyTrigger = new DailyTrigger { StartDateTime = DateTime.Today.AddHours(22) },
                });
                var context = api.Contexts.CreateAutomatedTaskContext(task.Id);
                // A run entry with a fresh GUID, used to complete the task.
                var run = new AutomatedTaskHistoryEntryWithUpdateInput { Guid = Guid.NewGuid().ToString(), Message = "Published", GeneralConfig = "{}" };

                // Completing the task before starting it is refused as ApiException, so Start must
                // come first.
                await Assert.ThrowsAsync<ApiException>(() => api.Addin.Client.CompletePublishTask(context, run));
                await api.Addin.Client.StartPublishTask(context);
                await api.Addin.Client.CompletePublishTask(context, run);
                Assert.Equal("Nightly IFC", (await api.Addin.Client.GetPublishTask(context)).Name);

                // Deleting marks the task rather than removing it: GetPublishTask still answers
                // with IsDeleted set, and a new start is refused.
                await api.Addin.Client.DeleteTask(context);

                Assert.True((await api.Addin.Client.GetPublishTask(context)).IsDeleted);
                await Assert.ThrowsAsync<ApiException>(() => api.Addin.Client.StartPublishTask(context));
            }
        }

        [Fact]
        public async Task ClashStatuses_FollowTheIssuePublishedFromTheClash()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                var testId = Guid.NewGuid().ToString();
                // One clash group holding one clash, tied to a fresh clash test id that the status
                // query below uses.
                var group = new ClashGroupInput
                {
                    UniqueId = "group-1",
                    GroupName = "Ducts vs beams",
                    ClashTestUniqueId = testId,
                    Clashes = new List<ClashInput> { new ClashInput { Name = "Clash1", UniqueId = "clash-1" } },
                };
                var single = new SingleIssueWithClashesAndViewpoints
                {
                    OperationId = Guid.NewGuid(),
                    Issue = new IssueWithClashesAndViewpoints
                    {
                        IssueWithClash = new IssueWithClashCreationInput { Issue = new IssueSummaryInput { Title = "Ducts vs beams", StatusId = Open }, ClashGroup = group },
                        ViewpointsSnapshots = new List<SnapshotSummary> { new SnapshotSummary { Filename = "clash-1.jpg", Snapshot = Image } },
                    },
                };

                // The first send creates the issue; sending the same payload again updates it
                // instead of creating a duplicate.
                Assert.Equal(IssueCreationOperationResult.Created, await api.Addin.Client.PublishIssueWithClashes(api.Contexts.CreateProjectApiContext(), single, CancellationToken.None));
                Assert.Equal(IssueCreationOperationResult.Updated, await api.Addin.Client.PublishIssueWithClashes(api.Contexts.CreateProjectApiContext(), single, CancellationToken.None));
                // Statuses are read by hub, project and clash test, and the single clash gives a
                // single status.
                var status = (await api.Addin.Client.GetClashTestIssueStatuses(new ClashTestApiContext(ReplacementWebApi.Hub, ReplacementWebApi.ProjectId, testId))).Single();

                Assert.Equal("clash-1", status.ClashUniqueId);
                // The issue was created with the Open status, so the clash is not reported as
                // closed.
                Assert.False(status.IssueIsClosed);
            }
        }
    }
}
