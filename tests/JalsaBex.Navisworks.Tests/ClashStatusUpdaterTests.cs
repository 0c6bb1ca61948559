using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using Xunit;

namespace JalsaBex.Navisworks.Tests
{
    public class ClashStatusUpdaterTests
    {
        /// <summary>A clash still open in Navisworks follows its issue: approved once the issue is closed, reviewed while it is open.</summary>
        [Theory]
        [InlineData(ClashResultStatus.New, true, ClashResultStatus.Approved, 1, 0)]
        [InlineData(ClashResultStatus.Active, false, ClashResultStatus.Reviewed, 0, 1)]
        [InlineData(ClashResultStatus.Reviewed, true, ClashResultStatus.Approved, 1, 0)]
        [InlineData(ClashResultStatus.Reviewed, false, ClashResultStatus.Reviewed, 0, 0)] // already there: not counted
        [InlineData(ClashResultStatus.Approved, false, ClashResultStatus.Approved, 0, 0)] // decided in Navisworks: left alone
        [InlineData(ClashResultStatus.Resolved, true, ClashResultStatus.Resolved, 0, 0)]
        public void UpdateStatus_FollowsTheIssue(ClashResultStatus status, bool issueClosed, ClashResultStatus expected, int approved, int reviewed)
        {
            var clash = new ClashResult { Status = status };
            var result = new SynchronizeResult();

            // Only a status that actually changes is counted. Approved and Resolved clashes are
            // left as they are whether or not the issue is closed.
            new ClashStatusUpdater().UpdateStatus(clash, issueClosed, result);

            Assert.Equal(expected, clash.Status);
            Assert.Equal(approved, result.ApprovedClashes);
            Assert.Equal(reviewed, result.ReviewedClashes);
        }
    }
}
