/*
 * Runs the data-annotation validators over Web API input models and checks which members fail and
 * with what message. Each test builds a model, validates it through one helper, and asserts on the
 * count, the member names or the text of the results.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3.Migration;
using Xunit;

namespace JalsaBex.Tests.Models
{
    public class ValidationTests
    {
        /// <summary>
        /// The last argument being true makes every property attribute run, not only Required. The
        /// boolean result is ignored, so an empty list is what means valid.
        /// </summary>
        private static List<ValidationResult> Validate(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results;
        }

        [Fact]
        public void Min_RejectsValuesBelowTheMinimumAndAcceptsNull()
        {
            // Zero falls below the minimum on the assigned user, so exactly one result names that
            // member. Title is filled in throughout so that only the user id varies.
            Assert.Equal(nameof(IssueSummaryInput.AssignedToUserId), Validate(new IssueSummaryInput { Title = "t", AssignedToUserId = 0 }).Single().MemberNames.Single());
            Assert.Empty(Validate(new IssueSummaryInput { Title = "t", AssignedToUserId = 1 }));
            // A null id passes, because the minimum applies only to a value that is present.
            Assert.Empty(Validate(new IssueSummaryInput { Title = "t", AssignedToUserId = null }));

            // Here -1.5 fails and -1 passes, which places the scale minimum in the range (-1.5,
            // -1].
            Assert.Single(Validate(new Project2DSheetInstanceInput { Scale = -1.5 }));
            Assert.Empty(Validate(new Project2DSheetInstanceInput { Scale = -1 }));
        }

        [Fact]
        public void ListCannotBeNullOrEmpty_RejectsMissingAndEmptyLists()
        {
            // No list and an empty list each give exactly one error. A single element, even a
            // default item, is enough to pass.
            Assert.Single(Validate(new MigrationIssueBulkInput()));
            Assert.Single(Validate(new MigrationIssueBulkInput { Issues = new List<MigrationIssueInput>() }));
            Assert.Empty(Validate(new MigrationIssueBulkInput { Issues = new List<MigrationIssueInput> { new MigrationIssueInput() } }));
        }

        [Fact]
        public void ValidationMessages_ComeFromEachLibrarysResources()
        {
            // 251 ids already exceed the limit on IssueIds. The test pins the message text taken
            // from the library's resources, not the count.
            var tooMany = new IssuesPatchInput { IssueIds = Enumerable.Range(1, 251).ToArray(), Operations = new List<Marvin.JsonPatch.Operations.Operation<IssuesMultiEditInfoPatch>>() };
            Assert.Equal("A maximum of 5000 issues can be updated", Validate(tooMany).Single().ErrorMessage);

            // Color holds a valid hex value, so the missing Name is the only failure, and its
            // message comes from the v1 models' resources.
            var phase = new PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.ProjectPhase { Name = null, Color = "#aabbcc" };
            Assert.Equal("Name required", Validate(phase).Single().ErrorMessage);
        }
    }
}
