/*
 * Publishes three issues against one clash test through ReplacementWebApi, archives one, and
 * checks that ClashUnlinkedIssueScan reports only the issue whose clash is no longer a child of
 * the test. It also checks that the scan records the scanned test with the project.
 * PublishIssueFromClash sends a single-issue publish for one clash id. It then reads the test's
 * issue statuses back to learn the issue id the server assigned. The project is selected first,
 * and every publish and read after that goes through contexts built from the same api object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api.Clash;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using JalsaBex.Tests.AddinsCommon;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Xunit;

namespace JalsaBex.Navisworks.Tests
{
    [Collection(AddinSettingsCollection.Name)]
    public class UnlinkedIssueScanTests
    {
        /// <summary>
        /// Issues made from clashes that are gone from the clash test are no longer linked; an archived one is not reported.
        /// The scanned test is recorded with the project.
        /// </summary>
        [Fact]
        public async Task Scan_FindsTheIssuesOfClashesGoneFromTheTest()
        {
            using (var api = await ReplacementWebApi.StartAsync())
            {
                await api.SelectProjectAsync();
                // Only this clash becomes a child of the test; the other two issues are published
                // for fresh guids the test never holds, which is what makes them unlinked.
                var kept = new ClashResult { DisplayName = "Clash1", Guid = Guid.NewGuid() };
                var test = new ClashTest { DisplayName = "Ducts vs beams", Guid = Guid.NewGuid() };
                test.Children.Add(kept);
                var keptIssue = await PublishIssueFromClash(api, test, kept.Guid);
                var goneIssue = await PublishIssueFromClash(api, test, Guid.NewGuid());
                var archivedIssue = await PublishIssueFromClash(api, test, Guid.NewGuid());
                // The archived issue's clash is also missing from the test, so it would be
                // reported if the scan did not leave archived issues out.
                await api.Addin.Client.ArchiveIssue(api.Contexts.CreateIssueContext(archivedIssue));

                var unlinked = await new ClashUnlinkedIssueScan(api.Addin.Client, api.Selection).FindUnlinkedIssuesAsync(new List<ClashTest> { test });

                // Exactly one id is expected: the kept issue is still linked and the archived one
                // is skipped.
                Assert.Equal(new[] { goneIssue }, unlinked.Select(s => s.IssueId));
                // Guards against the helper returning the same id twice, which would let the
                // previous assertion pass for the wrong issue.
                Assert.NotEqual(keptIssue, goneIssue);
                // Single fails unless the scan recorded exactly one clash test for the project.
                var recorded = (await api.Addin.Client.GetClashTests(api.Contexts.CreateProjectApiContext())).Single();
                // The recorded guid is a string, so it is parsed and compared as a Guid,
                // independent of its text format.
                Assert.Equal(test.Guid, Guid.Parse(recorded.Guid));
                Assert.Equal("Ducts vs beams", recorded.Name);
            }
        }

        /// <summary>
        /// Returns the id the server gave the new issue, found through the clash test's issue
        /// statuses.
        /// </summary>
        private static async Task<int> PublishIssueFromClash(ReplacementWebApi api, ClashTest test, Guid clash)
        {
            var single = new SingleIssueWithClashesAndViewpoints
            {
                OperationId = Guid.NewGuid(),
                Issue = new IssueWithClashesAndViewpoints
                {
                    IssueWithClash = new IssueWithClashCreationInput
                    {
                        Issue = new IssueSummaryInput { Title = "Clash " + clash },
                        ClashGroup = new ClashGroupInput
                        {
                            ClashTestUniqueId = test.Guid.ToString("B"),
                            Clashes = new List<ClashInput> { new ClashInput { Name = "Clash", UniqueId = clash.ToString("B") } },
                        },
                    },
                    ViewpointsSnapshots = new List<SnapshotSummary>(),
                },
            };
            await api.Addin.Client.PublishIssueWithClashes(api.Contexts.CreateProjectApiContext(), single, CancellationToken.None);
            var statuses = await api.Addin.Client.GetClashTestIssueStatuses(new ClashTestApiContext(ReplacementWebApi.Hub, ReplacementWebApi.ProjectId, test.Guid.ToString("B")));
            // Guid.Parse accepts the braced form, so statuses match by value; Single throws if the
            // clash has no status or more than one.
            return statuses.Single(s => Guid.Parse(s.ClashUniqueId) == clash).IssueId;
        }
    }
}
