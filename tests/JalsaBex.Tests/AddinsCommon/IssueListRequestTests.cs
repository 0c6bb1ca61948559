/*
 * Checks that GetIssues encodes paging, sort and filter into the issue-list query and reads its
 * counts from the x-pagination response header. The server answers every request with one issue
 * and that header, so the test can check the single recorded query and the parsed result together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;

namespace JalsaBex.Tests.AddinsCommon
{
    [Collection(AddinSettingsCollection.Name)]
    public class IssueListRequestTests
    {
        [Fact]
        public async Task IssueList_SendsThePageTheSortAndTheFilterAndReadsThePagination()
        {
            using (var server = new LoopbackServer(r =>
                   {
                       var answer = Answer.Ok(@"[{""Id"":41,""Title"":""Clash at grid B""}]");
                       // TotalCount should become the user's issue count and TotalProjectIssues
                       // the project's total, as the last two assertions check.
                       answer.Headers["x-pagination"] = @"{""TotalCount"":12,""TotalProjectIssues"":30}";
                       return answer;
                   }))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();
                var filter = new IssueFilter
                {
                    StatusIds = new List<int> { 3, 4 },
                    Visibility = IssueVisibility.Private,
                    ProjectAttributes = new List<ProjectAttributeFilter>
                    {
                        new ProjectAttributeFilter { Id = 5, Type = ProjectAttributeType.Text, ProjectAttributeValueFilter = new ProjectAttributeValueFilter { TextValue = "north" } },
                        new ProjectAttributeFilter { Id = 6, Type = ProjectAttributeType.Predefined, ProjectAttributeValueFilter = new ProjectAttributeValueFilter { PredefinedValue = new List<int> { 1, 2 } } }
                    }
                };
                // A descending sort on custom attribute 5 is expected to encode as -custom:5.
                var sort = new IssueSortInfos { SortField = SortByField.CustomAttribute, CustomAttributeId = 5, SortDirection = SortByDirection.Descending };

                // startRecord 20 with returnCount 10 asks for the third page of ten.
                var result = await addin.Client.GetIssues(new ProjectApiContext("jalsabex-demo", 10), 20, 10, sort.ToWebApiSortExpression(), filter.ToWebApiIssueFilterSummary());

                // Only one request is expected. The server unescapes the path, so the literal =
                // and , characters in the assertions below match.
                var query = Assert.Single(server.Requests).PathAndQuery;
                Assert.StartsWith("/v3/hubs/jalsabex-demo/projects/10/issues?", query);
                Assert.Contains("startRecord=20&returnCount=10&sort=-custom:5", query);
                Assert.Contains("filters.StatusIds=3&filters.StatusIds=4", query);
                // Private visibility is sent as its numeric value, 1.
                Assert.Contains("filters.Visibility=1", query);
                Assert.Equal((int)IssueVisibility.All, new IssueFilter().ToWebApiIssueFilterSummary().Visibility); // no filter on: the panel's request
                // Each custom attribute filter is sent as id=value, with predefined values joined
                // by commas: attribute 6 with values 1 and 2 gives 6=1,2.
                Assert.Contains("filters.CustomAttributes=5=north&filters.CustomAttributes=6=1,2", query);
                Assert.EndsWith("additionalIncludes=IssueType,Attachments", query);
                Assert.Equal(41, Assert.Single(result.Issues).Id);
                Assert.Equal(12, result.UserProjectIssuesCount);
                Assert.Equal(30, result.TotalProjectIssuesCount);
            }
        }
    }
}
