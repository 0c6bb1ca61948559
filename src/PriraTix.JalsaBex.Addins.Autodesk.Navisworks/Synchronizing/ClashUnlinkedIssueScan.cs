/*
 * For each test, the ids of the test's current clash results are gathered and the issue statuses
 * for that test are fetched from the service. Each issue that is not archived and is either
 * flagged unlinked or tied to a clash absent from the result set is kept. The service's known
 * tests are then compared with the scanned ones, and only new or renamed tests are patched.
 * ScanAsync awaits all of this before showing the count in a dialog.
 */
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using Ookii.Dialogs.Wpf;
using ApiClashTest = JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest.ClashTest;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing
{
    /// <summary>
    /// Finds, in the selected clash tests, the issues no longer linked to a clash: those the service reports unlinked and
    /// those whose clash is gone from the test. The scanned tests are recorded with the project.
    /// </summary>
    public class ClashUnlinkedIssueScan : IClashUnlinkedIssueScan
    {
        private readonly JalsaBexApiClient apiClient;
        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider;

        public ClashUnlinkedIssueScan(JalsaBexApiClient apiClient, ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider)
        {
            this.apiClient = apiClient;
            this.currentProjectAndHubContextProvider = currentProjectAndHubContextProvider;
        }

        public async Task ScanAsync(List<ClashTestModel> selectedClashTests)
        {
            var unlinkedIssues = await FindUnlinkedIssuesAsync(selectedClashTests.Select(t => t.ClashTest).ToList());

            // The dialog shows distinct issue ids, so an issue returned for several clashes is
            // counted once.
            var resultDialog = new TaskDialog
            {
                WindowTitle = Resources.Scaning_Button_Toolbar_Title,
                MainInstruction = string.Format(Resources.Scan_UnlinkedIssue_Text, unlinkedIssues.Select(s => s.IssueId).Distinct().Count()),
                MainIcon = TaskDialogIcon.Information
            };
            resultDialog.Buttons.Add(new TaskDialogButton(ButtonType.Ok));
            // Blocks until the user presses OK.
            resultDialog.ShowDialog();
        }

        internal async Task<List<ClashIssueStatuses>> FindUnlinkedIssuesAsync(List<ClashTest> clashTests)
        {
            // The hub and project are read once, so every test is scanned and patched against the
            // same project.
            var hubId = currentProjectAndHubContextProvider.SelectedHub.Id;
            var projectId = currentProjectAndHubContextProvider.SelectedProject.Id;
            var unlinkedIssues = new List<ClashIssueStatuses>();

            foreach (var clashTest in clashTests)
            {
                // Clash results are keyed by their saved-item GUID in braced "B" form, compared
                // ignoring case, which is the same form used for the test GUID sent to the
                // service.
                var clashUniqueIds = new HashSet<string>(ClashHelper.GetClashResultsForTest(clashTest).Select(r => ((global::Autodesk.Navisworks.Api.SavedItem)r).Guid.ToString("B")), StringComparer.OrdinalIgnoreCase);
                var statuses = await apiClient.GetClashTestIssueStatuses(new ClashTestApiContext(hubId, projectId, clashTest.Guid.ToString("B")));
                // An issue whose clash id is not in the set counts as unlinked even when the
                // service did not flag it. Example: statuses for clashes A and B, with only A left
                // in the test, return B's issue.
                unlinkedIssues.AddRange(statuses.Where(s => !s.IssueIsArchived && (s.IssueIsUnlinked || !clashUniqueIds.Contains(s.ClashUniqueId))));
            }

            var projectContext = new ProjectApiContext(hubId, projectId);
            var knownTests = await apiClient.GetClashTests(projectContext);
            // A test is patched when no known test has both its GUID (ignoring case) and exactly
            // the same name, so a renamed test is sent again under its new name.
            var scannedTests = clashTests
                .Select(t => new ApiClashTest { Guid = t.Guid.ToString("B"), Name = t.DisplayName })
                .Where(t => !knownTests.Any(k => string.Equals(k.Guid, t.Guid, StringComparison.OrdinalIgnoreCase) && k.Name == t.Name))
                .ToArray();
            // The patch call is skipped when every scanned test is already known unchanged.
            if (scannedTests.Any())
            {
                await apiClient.PatchClashTests(projectContext, scannedTests);
            }

            // The list may repeat an issue id; ScanAsync counts distinct ids.
            return unlinkedIssues;
        }
    }
}
