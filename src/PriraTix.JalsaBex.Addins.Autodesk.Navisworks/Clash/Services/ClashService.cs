/*
 * Turns Navisworks clash test results into issue payloads for the JalsaBex web API, with
 * description text, comments, viewpoints, snapshots and element selections. GetClashResults picks
 * the top-level results of the selected tests whose status is selected, and wraps each one in a
 * ClashResultModel. BuildComResults indexes the COM-API results of the given tests into
 * comResultsDictionary, which GetViewpoint reads for single clashes. BuildComResults must
 * therefore run on the same instance before CreateApiIssueFromClashResultModel handles a single
 * clash. CreateApiIssueFromClashResultModel then fills the issue for one model, either as a single
 * clash or as a group with its selected children.
 */
using Comment = Autodesk.Navisworks.Api.Comment;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Interop.ComApi;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.Exceptions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;
using ComApiBridge = Autodesk.Navisworks.Api.ComApi.ComApiBridge;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Services
{
    /// <summary>
    /// The settings DTO, the two status sets and the COM result index live on the instance and are
    /// shared by every step. Each method checks the context's cancellation token between units of
    /// work, so a cancel surfaces as an OperationCanceledException from whichever call is running.
    /// </summary>
    class ClashService
    {
        /// <summary>
        /// Provides the selected tests and statuses, the property fields to export, the issue
        /// settings, the model information provider, the version and the context that holds the
        /// cancellation token and the progress reporter.
        /// </summary>
        private readonly ClashServicePropertiesDto clashServiceProperties;

        /// <summary>
        /// Stays null until BuildComResults assigns it. Keys are either a companion Guid in "B"
        /// format or the name-and-bounds string from GetUniqueStringFromClashResult.
        /// </summary>
        private Dictionary<string, InwOclTestResult2> comResultsDictionary;

        /// <summary>
        /// Filters both the top-level results and the children of groups. BuildComResults also
        /// converts it to COM statuses to filter the COM results.
        /// </summary>
        private readonly HashSet<ClashResultStatus> selectedStatuses;

        /// <summary>
        /// Navisworks statuses that count as closed on the JalsaBex side, used by
        /// DetermineIfMustCloseClashGroupAssociatedIssue.
        /// </summary>
        private readonly HashSet<ClashResultStatus> clashStatusesMappedToJalsaBexClosedStatus = new()
        {
            ClashResultStatus.Approved,
            ClashResultStatus.Resolved
        };

        public ClashService(ClashServicePropertiesDto clashServiceProperties)
        {
            this.clashServiceProperties = clashServiceProperties;
            // Only entries flagged Selected contribute, and a status listed twice collapses into
            // one entry of the set.
            selectedStatuses = selectedStatuses = new(clashServiceProperties.ClashStatusToExport.Where(cs => cs.Selected).Select(cs => cs.Status));
        }

        /// <summary>
        /// Returns one model per kept top-level result, in test order and then in child order. A
        /// single clash is kept when its status is selected. A group also needs its own status
        /// selected and at least one child with a selected status. It must also either be absent
        /// from the test's oversized groups or have the PublishGroupViewpointAndFirstClash setting
        /// on.
        /// </summary>
        internal ICollection<ClashResultModel> GetClashResults(IProgress<ReportProgress> reportProgress)
        {
            ICollection<ClashResultModel> resultModel = new List<ClashResultModel>();
            clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

            reportProgress.Report(new ReportProgress()
            {
                Title = Resources.ClashToIssuesProgressWindowTitle,
                CurrentStep = Resources.ClashToIssuesProgressWindowAnalyzingClashReport
            });

            foreach (var clashTestModel in clashServiceProperties.SelectedTests)
            {
                clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

                // The counter restarts for each test, so progress climbs from 0 again for every
                // test.
                var index = 0;
                var resultsDictionary = clashTestModel.ClashTest.Children
                    .OfType<IClashResult>()
                    .Where(w => selectedStatuses.Contains(w.Status))
                    .Where(w =>
                        w is not ClashResultGroup group
                        || (!clashTestModel.OversizedClashGroups.ToList().Exists(x => x.ClashGroupGuid == group.Guid) || clashServiceProperties.ClashToIssueSettings.PublishGroupViewpointAndFirstClash)
                        && group.Children
                            .OfType<IClashResult>()
                            .Any(c => selectedStatuses.Any(s => s == c.Status)))
                    .ToList();

                foreach (var result in resultsDictionary)
                {
                    clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

                    resultModel.Add(new ClashResultModel()
                    {
                        ClashResult = result,
                        ClashTest = clashTestModel.ClashTest
                    });

                    // The percentage is computed before the counter is incremented. For 3 results
                    // the reports are 0, 33 and 66, and 100 is never reported.
                    reportProgress.Report(new ReportProgress()
                    {
                        Title = Resources.ClashToIssuesProgressWindowTitle,
                        CurrentStep = string.Format(Resources.ClashToIssuesProgressWindowAnalyzingIssueN, result.DisplayName),
                        ProgressPercentage = (int)(((double)index / resultsDictionary.Count) * 100)
                    });
                    index++;
                }
            }

            return resultModel;
        }
        /// <summary>
        /// Fills the issue passed in and returns that same instance. Title, optional group name and
        /// the clash group settings are set first. A single clash is then added directly, while a
        /// group gets its comments, its viewpoint and then its children, in that order. The order
        /// matters because the children step writes into the group viewpoint.
        /// </summary>
        internal IssueWithClashesAndViewpoints CreateApiIssueFromClashResultModel(ClashResultModel clashResultModel, IssueWithClashesAndViewpoints jalsabexIssue)
        {
            clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

            // Later steps read the active document's units, grids, current viewpoint and
            // exportable points, so nothing is built without a document.
            if (global::Autodesk.Navisworks.Api.Application.ActiveDocument is null)
            {
                throw new NavisworksActiveDocumentException(@"The Navisworks ActiveDocument must not be null to execute a clash to issue.");
            }

            // Null for a single clash, which selects the single-clash branch below.
            var clashResultGroup = clashResultModel.ClashResult as ClashResultGroup;
            var issueDescription = new StringBuilder();

            // Issue base data.
            jalsabexIssue.IssueWithClash.Issue.Title = clashResultModel.ClashResult.DisplayName; // Determines issue's title by: If clash is a group, it's the name of the group; if not, its the name of 1st element (instance.geometry) recursively.

            // When the setting is off, whatever group value the caller already set on the issue is
            // left as it was.
            if (clashServiceProperties.ClashToIssueSettings.UseClashTestNameAsGroup)
            {
                jalsabexIssue.IssueWithClash.Issue.Group = clashResultModel.ClashTestName;
            }

            // Clash group data.
            jalsabexIssue.IssueWithClash.ClashGroup = new ClashGroupInput()
            {
                ClashTestUniqueId = clashResultModel.ClashTest.Guid.ToString("B"),
                MustCloseAssociatedIssue = DetermineIfMustCloseClashGroupAssociatedIssue(clashResultModel, clashServiceProperties.ClashToIssueSettings.MustUpdateJalsaBexStatus),
                UpdateIssueToDefaultProjectStatus = clashServiceProperties.ClashToIssueSettings.UpdateIssueToDefaultProjectStatus,
                SkipIssueCreationForClosedClashes = clashServiceProperties.ClashToIssueSettings.SkipIssueCreationForClosedClashes
            };

            // Single or multiple clashes.
            if (clashResultGroup == null)
            {
                // The returned element list is not used here. AddClashToIssue already writes that
                // selection into the clash's own viewpoint.
                AddClashToIssue(jalsabexIssue, (SavedItem)clashResultModel.ClashResult, clashResultModel.ClashTest);
                SetIssueDescription(issueDescription, clashResultModel.ClashResult, clashResultModel.ClashTest);
            }
            else
            {
                // Must be set before PopulateClashGroupViewpoint, which names the group snapshot
                // "{UniqueId}.jpg" from this value.
                jalsabexIssue.IssueWithClash.ClashGroup.UniqueId = clashResultGroup.Guid.ToString("B");

                // Bundled comments.
                PopulateClashGroupComments(clashResultGroup, jalsabexIssue);

                // Bundled viewpoint.
                PopulateClashGroupViewpoint(clashResultGroup, clashResultModel, jalsabexIssue);

                // Bundled clashes.
                PopulateClashGroupClashes(clashResultGroup, clashResultModel, jalsabexIssue, issueDescription);
            }

            // For a group the text holds one block per exported child, each followed by a
            // separator when any property is exported.
            jalsabexIssue.IssueWithClash.Issue.Description = issueDescription.ToString();

            return jalsabexIssue;
        }

        /// <summary>
        /// Rebuilds the index from scratch on each call and returns the same dictionary that is
        /// stored in the field. Only COM results whose status maps to a selected status are
        /// indexed. When two results yield the same key, the later one overwrites the earlier
        /// through the indexer.
        /// </summary>
        public Dictionary<string, InwOclTestResult2> BuildComResults(List<InwOclClashTest2> clashTests, IProgress<ReportProgress> reportProgress)
        {
            comResultsDictionary = new Dictionary<string, InwOclTestResult2>();

            clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

            reportProgress.Report(new ReportProgress()
            {
                Title = Resources.ClashToIssuesProgressWindowTitle,
                CurrentStep = Resources.ClashToIssuesProgressWindowAnalyzingClashReport,
            });

            foreach (InwOclClashTest2 clashTest in clashTests)
            {
                // Converts the managed statuses so they can be compared with the COM status values
                // of the results.
                var comSelectedStatus = ClashHelper.GetComSelectedStatus(selectedStatuses);
                var clashResults = clashTest.results().Cast<InwOclTestResult2>().Where(x => comSelectedStatus.Contains(x.status)).ToList();
                var resultsCount = clashResults.Count;

                for (int i = 0; i < resultsCount; i++)
                {
                    // Uses integer arithmetic, so i = 2 of 3 results reports 66. The loop body
                    // never runs when the count is 0, so the division by zero cannot happen.
                    var percentageProgress = i * 100 / resultsCount;
                    var result = clashResults[i];

                    // With no comments there is no companion guid, so the name-and-bounds key is
                    // the only way to match this result.
                    if (result.Comments().Count == 0)
                    {
                        comResultsDictionary[GetUniqueStringFromClashResult(result)] = result;
                        UpdateClashComProgress(clashTest, percentageProgress, reportProgress);
                        continue;
                    }

                    // NOTE: We will evaluate if the last comment is a guid or not.
                    // If it is: We will treat the result as a result that comes from an issue or a Bundle
                    // Else: We will treat the result as a result that comes from a clash.

                    if (Guid.TryParse(((InwOpComment3)result.Comments().Last()).Body, out Guid companionComment))
                    {
                        // RemoveLast is called on the result's comment collection after the guid
                        // has been read from it.
                        result.Comments().RemoveLast();
                        comResultsDictionary[companionComment.ToString("B")] = result;
                        UpdateClashComProgress(clashTest, percentageProgress, reportProgress);
                        continue;
                    }
                    // A last comment that is not a guid falls back to the same name-and-bounds key
                    // as a result without comments.
                    comResultsDictionary[GetUniqueStringFromClashResult(result)] = result;
                    UpdateClashComProgress(clashTest, percentageProgress, reportProgress);
                }
            }
            
            return comResultsDictionary;
        }

        /// <summary>
        /// Progress text shows the test name, not the individual result, with the percentage passed
        /// in by the caller.
        /// </summary>
        private void UpdateClashComProgress(InwOclClashTest2 result, int percentageProgress, IProgress<ReportProgress> reportProgress)
        {
            reportProgress.Report(new ReportProgress()
            {
                Title = Resources.ClashToIssuesProgressWindowTitle,
                CurrentStep = string.Format(
                    Resources.ClashToIssuesProgressWindowAnalyzingIssueN,
                    result.name
                ),
                ProgressPercentage = percentageProgress
            });
        }

        /// <summary>
        /// The key is the name, the three max coordinates and then the three min coordinates, each
        /// with up to 16 decimals. The "#" pattern drops trailing zeros, drops the leading zero of
        /// fractions and prints 0 as nothing. For example, name "C1", max (1.5, 2, 0) and min
        /// (0.25, 1, 0) give "C1:1.5,2,:.25,1,". The current culture supplies the decimal
        /// separator.
        /// </summary>
        private static string GetUniqueStringFromClashResult(InwOclTestResult2 result)
        {
            return $"{result.name}:{result.Bound.max_pos.data1:#.################},{result.Bound.max_pos.data2:#.################},{result.Bound.max_pos.data3:#.################}"
                + $":{result.Bound.min_pos.data1:#.################},{result.Bound.min_pos.data2:#.################},{result.Bound.min_pos.data3:#.################}";
        }

        /// <summary>
        /// Must produce exactly the same text as the COM overload for the same clash, or the
        /// fallback lookup in GenerateSnapshotFromComDictionary finds nothing. DisplayName and
        /// BoundingBox stand in for name and Bound.
        /// </summary>
        private static string GetUniqueStringFromClashResult(ClashResult result)
        {
            return $"{result.DisplayName}:{result.BoundingBox.Max.X:#.################},{result.BoundingBox.Max.Y:#.################},{result.BoundingBox.Max.Z:#.################}"
                + $":{result.BoundingBox.Min.X:#.################},{result.BoundingBox.Min.Y:#.################},{result.BoundingBox.Min.Z:#.################}";
        }

        /// <summary>
        /// Appends one block for a single clash to the shared builder. The order of the Add calls
        /// fixes the order of lines in the description, whatever the order of the export list. A
        /// clash counts as approved or resolved when the text of ApprovedBy or ResolvedBy is not
        /// empty. The element section is written only when at least one element field is exported.
        /// </summary>
        private void SetIssueDescription(StringBuilder sb, IClashResult clashResult, ClashTest clashTest)
        {
            // Distance and clash point are divided by this factor before being labelled in metres.
            var scaleFactorToMeters = global::Autodesk.Navisworks.Api.Application.ActiveDocument.GetDocUnitScaleFactor();
            var isClashResultApproved = !string.IsNullOrEmpty(clashResult.ApprovedBy.ToString());
            var isClashResultResolved = !string.IsNullOrEmpty(clashResult.ResolvedBy.ToString());
            AddClashNameIfSelected(sb, clashResult);
            AddTestNameIfSelected(sb, clashTest);
            AddDescriptionIfSelected(sb, clashResult);
            AddAssignedToIfSelected(sb, clashResult);
            AddClashPointIfSelected(sb, clashResult, scaleFactorToMeters);
            AddCreatedDateIfSelected(sb, clashResult);
            AddApprovalDateIfSelectedAndApproved(sb, clashResult, isClashResultApproved);
            AddApprovedByIfSelectedAndApproved(sb, clashResult, isClashResultApproved);
            AddStatusIfSelected(sb, clashResult);
            AddDistanceIfSelected(sb, clashResult, scaleFactorToMeters);
            AddGridLocationIfSelected(sb, clashResult);
            AddResolvedDateIfSelectedAndResolved(sb, clashResult, isClashResultResolved);
            AddResolvedByIfSelectedAndResolved(sb, clashResult, isClashResultResolved);
            AddPriorityIfSelected(sb, clashResult);

            var isElementIdSelected = IsClashPropertyFieldSelected(ClashPropertyField.ElementId);
            var isElementLayerNameSelected = IsClashPropertyFieldSelected(ClashPropertyField.ElementLayerName);
            var isElementPathSelected = IsClashPropertyFieldSelected(ClashPropertyField.ElementPath);
            var isElementQuickPropertiesSelected = IsClashPropertyFieldSelected(ClashPropertyField.ElementQuickProperties);
            if (isElementIdSelected || isElementLayerNameSelected || isElementPathSelected || isElementQuickPropertiesSelected)
            {
                // For results that are not ClashResult this is null. The id item is then null and
                // AppendElementId writes nothing, while the other element fields still come from
                // Selection1 and Selection2.
                var resultEx = clashResult as ClashResult;
                sb.AppendLine(Resources.ClashToIssue_DescriptionLabel_ClashElements);
                SetIssueDescriptionModelItem(sb, clashResult.Selection1.First, resultEx?.Item1,
                    isElementIdSelected,
                    isElementLayerNameSelected,
                    isElementPathSelected,
                    isElementQuickPropertiesSelected);
                SetIssueDescriptionModelItem(sb, clashResult.Selection2.First, resultEx?.Item2,
                    isElementIdSelected,
                    isElementLayerNameSelected,
                    isElementPathSelected,
                    isElementQuickPropertiesSelected);
            }
        }

        /// <summary>
        /// Writes a blank line, "---" and a blank line, but only when some property is exported, so
        /// an empty description stays empty.
        /// </summary>
        private void AppendSeparatorBetweenClashProperties(StringBuilder issueDescription)
        {
            if (clashServiceProperties.ClashPropertiesToExport.Any())
            {
                issueDescription.AppendLine("");
                issueDescription.AppendLine("---");
                issueDescription.AppendLine("");
            }
        }

        /// <summary>
        /// Copies the group's own comments into the clash group payload. Comments with Id 0 are
        /// skipped, and a missing creation date becomes the default DateTime.
        /// </summary>
        private void PopulateClashGroupComments(ClashResultGroup clashResultGroup, IssueWithClashesAndViewpoints jalsabexIssue)
        {
            foreach (Comment comment in clashResultGroup.Comments)
            {
                if (comment.Id != 0)
                {
                    jalsabexIssue.IssueWithClash.ClashGroup.Comments.Add(
                        new ClashGroupCommentInput()
                        {
                            UniqueId = comment.Id.ToString(),
                            Author = comment.ToAuthorName(),
                            Date = comment.CreationDate.GetValueOrDefault(),
                            Content = comment.Body
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Captures the group viewpoint with the snapshot from the active view. Hidden elements and
        /// models from the pending view state are copied only when the converted viewpoint carries
        /// a view state.
        /// </summary>
        private void PopulateClashGroupViewpoint(ClashResultGroup clashResultGroup, ClashResultModel clashResultModel, IssueWithClashesAndViewpoints jalsabexIssue)
        {
            var viewpointResult = GetViewpoint(clashResultGroup, clashResultModel.ClashTest);

            jalsabexIssue.ViewpointsSnapshots.Add(new()
            {
                Snapshot = viewpointResult.Item1.Snapshot,
                Filename = jalsabexIssue.IssueWithClash.ClashGroup.UniqueId + ".jpg"
            });

            jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint = viewpointResult.Item1.ToWebApiViewpointInput();

            if (jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint.ViewpointViewState != null)
            {
                jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint.ViewpointViewState.HiddenElements = viewpointResult.Item2.HiddenElements;
                jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint.ViewpointViewState.HiddenModels = viewpointResult.Item2.HiddenModels;
            }
        }

        /// <summary>
        /// Processes the children whose status is selected; children that are not IClashResult are
        /// dropped. With a threshold of 10 and 11 selected children plus the setting on, the flag
        /// is true and the loop stops after the first child. In that case the group pinpoint takes
        /// that child's position. Otherwise every child is added and a separator follows each one,
        /// the last included.
        /// </summary>
        private void PopulateClashGroupClashes(ClashResultGroup clashResultGroup, ClashResultModel clashResultModel, IssueWithClashesAndViewpoints jalsabexIssue, StringBuilder issueDescription)
        {
            var clashSelectedElements = new List<ModelItem>();

            var clashChildren = clashResultGroup.Children.Where(c => c is IClashResult clash && selectedStatuses.Any(s => s == clash.Status));
            // Count() runs the lazy query once, and the foreach below runs it again.
            jalsabexIssue.IssueWithClash.ClashGroup.PublishGroupViewpointAndFirstClash = clashChildren.Count() > clashServiceProperties.ClashToIssueSettings.ClashesToIssuesGroupThreshold && clashServiceProperties.ClashToIssueSettings.PublishGroupViewpointAndFirstClash;

            foreach (var clashResult in clashChildren)
            {
                clashServiceProperties.Context.CancellationToken.ThrowIfCancellationRequested();

                clashSelectedElements.AddRange(AddClashToIssue(jalsabexIssue, clashResult, clashResultModel.ClashTest));
                // The description block is written before the early break, so the first child's
                // text is kept even in the publish-first-clash mode.
                SetIssueDescription(issueDescription, clashResult as IClashResult, clashResultModel.ClashTest);


                if (jalsabexIssue.IssueWithClash.ClashGroup.PublishGroupViewpointAndFirstClash)
                {
                    // Null when AddClashToIssue added nothing, which happens when the child is not
                    // a ClashResult.
                    var clash = jalsabexIssue.IssueWithClash.ClashGroup.Clashes.FirstOrDefault();

                    if (clash is null)
                    {
                        break;
                    }

                    // Relies on the group viewpoint that PopulateClashGroupViewpoint has already
                    // set on the clash group.
                    jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint.PinpointPosition = clash.Position;
                    break;
                }

                AppendSeparatorBetweenClashProperties(issueDescription);
            }


            // The elements of all processed children form one selection on the group viewpoint.
            if (clashSelectedElements.Any())
            {
                ConvertSelectedModelItems(jalsabexIssue.IssueWithClash.ClashGroup.Viewpoint, clashSelectedElements);
            }
        }

        /// <summary>
        /// Writes nothing when there is no active grid system. Otherwise it writes "line1-line2 :
        /// level" for the grid intersection closest to the clash centre, or "N/A" when none is
        /// found.
        /// </summary>
        private void AddGridLocationIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.GridLocation))
            {
                GridSystem activeGridSystem = global::Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;
                if (activeGridSystem is not null)
                {
                    GridIntersection intersetion = activeGridSystem.ClosestIntersection(clashResult.Center);
                    string gridLocation = intersetion is not null ? $"{intersetion.Line1.DisplayName}-{intersetion.Line2.DisplayName} : {activeGridSystem.LockedLevel.DisplayName}" : "N/A";
                    sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.GridLocation)}: {gridLocation}");
                }
            }
        }

        /// <summary>
        /// The converted distance is rounded to 3 decimals, so 0.12345 prints as 0.123 m.
        /// </summary>
        private void AddDistanceIfSelected(StringBuilder sb, IClashResult clashResult, double scaleFactorToMeters)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.Distance))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.Distance)}: {Math.Round(clashResult.Distance / scaleFactorToMeters, 3)} m");
            }
        }

        private void AddStatusIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.Status))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.Status)}: {clashResult.Status}");
            }
        }

        /// <summary>
        /// Needs the clash resolved, a resolve time and the field exported. The time is converted
        /// to local time but formatted with the invariant full pattern, so the layout does not
        /// follow the user's culture.
        /// </summary>
        private void AddResolvedDateIfSelectedAndResolved(StringBuilder sb, IClashResult clashResult, bool isResolved)
        {
            if (isResolved)
            {
                if (clashResult.ResolvedTime != null && IsClashPropertyFieldSelected(ClashPropertyField.DateResolved))
                {
                    sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.DateResolved)}: {clashResult.ResolvedTime.Value.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
                }
            }
        }

        /// <summary>
        /// Requires the resolved flag computed in SetIssueDescription, and prints ResolvedBy
        /// through its string form.
        /// </summary>
        private void AddResolvedByIfSelectedAndResolved(StringBuilder sb, IClashResult clashResult, bool isResolved)
        {
            if (isResolved && IsClashPropertyFieldSelected(ClashPropertyField.ResolvedBy))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.ResolvedBy)}: {clashResult.ResolvedBy}");
            }
        }

        /// <summary>
        /// Prints the priority value as it stands, with no mapping.
        /// </summary>
        private void AddPriorityIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.Priority))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.Priority)}: {clashResult.Priority}");
            }
        }

        /// <summary>
        /// Requires the approved flag computed in SetIssueDescription, and prints ApprovedBy
        /// through its string form.
        /// </summary>
        private void AddApprovedByIfSelectedAndApproved(StringBuilder sb, IClashResult clashResult, bool isApproved)
        {
            if (isApproved && IsClashPropertyFieldSelected(ClashPropertyField.ApprovedBy))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.ApprovedBy)}: {clashResult.ApprovedBy}");
            }
        }

        /// <summary>
        /// Formats the approval time like the resolved date: local time with the invariant full
        /// pattern, skipped when the time is absent.
        /// </summary>
        private void AddApprovalDateIfSelectedAndApproved(StringBuilder sb, IClashResult clashResult, bool isApproved)
        {
            if (isApproved)
            {
                if (clashResult.ApprovedTime != null && IsClashPropertyFieldSelected(ClashPropertyField.ApprovalDate))
                {
                    sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.ApprovalDate)}: {clashResult.ApprovedTime.Value.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
                }
            }
        }

        /// <summary>
        /// Does not depend on status: any clash with a creation time gets this line when the field
        /// is exported.
        /// </summary>
        private void AddCreatedDateIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (clashResult.CreatedTime != null && IsClashPropertyFieldSelected(ClashPropertyField.CreatedDate))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.CreatedDate)}: {clashResult.CreatedTime.Value.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
            }
        }

        /// <summary>
        /// Unlike the distance, the coordinates are not rounded, and each is followed by "m".
        /// </summary>
        private void AddClashPointIfSelected(StringBuilder sb, IClashResult clashResult, double scaleFactorToMeters)
        {
            if (clashResult.Center != null && IsClashPropertyFieldSelected(ClashPropertyField.ClashPoint))
            {
                sb.AppendLine(
                    $"{GetReportPropertyLabel(ClashPropertyField.ClashPoint)}: "
                    + $"{clashResult.Center.X / scaleFactorToMeters}m, "
                    + $"{clashResult.Center.Y / scaleFactorToMeters}m, "
                    + $"{clashResult.Center.Z / scaleFactorToMeters}m"
                );
            }
        }

        /// <summary>
        /// Skipped when the text of AssignedTo is empty, even if the field is exported.
        /// </summary>
        private void AddAssignedToIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (!string.IsNullOrEmpty(clashResult.AssignedTo.ToString()) && IsClashPropertyFieldSelected(ClashPropertyField.AssignedTo))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.AssignedTo)}: {clashResult.AssignedTo}");
            }
        }

        /// <summary>
        /// An empty description is left out rather than printed with an empty value.
        /// </summary>
        private void AddDescriptionIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (!string.IsNullOrEmpty(clashResult.Description) && IsClashPropertyFieldSelected(ClashPropertyField.Description))
            {
                sb.AppendLine($"{GetReportPropertyLabel(ClashPropertyField.Description)}: {clashResult.Description}");
            }
        }

        /// <summary>
        /// Uses the resource label rather than the configured property name, as the clash name line
        /// does.
        /// </summary>
        private void AddTestNameIfSelected(StringBuilder sb, ClashTest clashTest)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.TestName))
            {
                sb.AppendLine(Resources.ClashToIssue_DescriptionLabel_ClashTest + " " + clashTest.DisplayName);
            }
        }

        /// <summary>
        /// Writes the resource label followed by the clash's display name.
        /// </summary>
        private void AddClashNameIfSelected(StringBuilder sb, IClashResult clashResult)
        {
            if (IsClashPropertyFieldSelected(ClashPropertyField.ClashName))
            {
                sb.AppendLine(Resources.ClashToIssue_DescriptionLabel_ClashName + " " + clashResult.DisplayName);
            }
        }

        /// <summary>
        /// The element in the Selection1 and Selection2 property of ClashResult has no coordinates, probably due to optimization to save space. 
        /// However, when converting the ClashResult into an intermediate type (Item1 and Item2), which is a ModelItem type, the item has coordinates.
        /// </summary>
        private void SetIssueDescriptionModelItem(StringBuilder sb,
            ModelItem item,
            ModelItem idItem,
            bool isShowElementId,
            bool isShowElementLayerName,
            bool isShowElementPath,
            bool isShowElementQuickProperties)
        {
            // Writes nothing for a missing selection. The element id comes from the id item, while
            // layer, path and quick properties come from the selection item.
            if (item == null) { return; }

            if (isShowElementId)
            {
                AppendElementId(sb, idItem);
            }

            if (isShowElementLayerName)
            {
                AppendLayerName(sb, item);
            }

            if (isShowElementPath)
            {
                AppendElementPath(sb, item);
            }

            if (isShowElementQuickProperties)
            {
                AppendQuickProperties(sb, item);
            }
        }

        /// <summary>
        /// Lines start with two spaces so they sit under the clash elements label. No line is
        /// written when no Revit element id is found.
        /// </summary>
        private void AppendElementId(StringBuilder sb, ModelItem idItem)
        {
            if (idItem == null) { return; }

            string revitElementId = ItemUniqueIdExtractor.GetRevitElementId(idItem);
            if (!string.IsNullOrEmpty(revitElementId))
            {
                sb.AppendLine("  " + GetReportPropertyLabel(ClashPropertyField.ElementId) + ": " + revitElementId);
            }
        }

        /// <summary>
        /// Uses the nearest ancestor or the item itself that is flagged as a layer, and writes
        /// nothing when there is none or its name is empty.
        /// </summary>
        private void AppendLayerName(StringBuilder sb, ModelItem item)
        {
            ModelItem layer = TreeNavigationUtils.FindFirstAncestorOrSelf(item, x => x.IsLayer);
            if (layer is not null && !String.IsNullOrEmpty(layer.DisplayName))
            {
                sb.AppendLine("  " + GetReportPropertyLabel(ClashPropertyField.ElementLayerName) + ": " + layer.DisplayName);
            }
        }

        /// <summary>
        /// The ancestors are reversed so the path reads from the root downward, joined with "/". A
        /// node with no display name shows its class display name instead.
        /// </summary>
        private void AppendElementPath(StringBuilder sb, ModelItem item)
        {
            List<string> paths = TreeNavigationUtils.GetAncestors(item)
               .Select(s => !string.IsNullOrEmpty(s.DisplayName) ? s.DisplayName : s.ClassDisplayName)
               .Reverse()
               .ToList();

            if (paths.Any())
            {
                sb.AppendLine("  " + GetReportPropertyLabel(ClashPropertyField.ElementPath) + ":  " + String.Join("/", paths));
            }
        }

        /// <summary>
        /// Only works when smart tags are on in the COM state. Each line of the tag text gets four
        /// spaces of indent by prefixing the text and every newline.
        /// </summary>
        private void AppendQuickProperties(StringBuilder sb, ModelItem item)
        {
            InwOpState10 state = ComApiBridge.State;
            if (state.SmartTagsEnabled)
            {
                InwOaPath inwPath = ComApiBridge.ToInwOaPath(item);
                var quickInfo = "    " + state.SmartTagText(inwPath).Replace(Environment.NewLine, Environment.NewLine + "    ");
                sb.AppendLine("  " + GetReportPropertyLabel(ClashPropertyField.ElementQuickProperties));
                sb.AppendLine(quickInfo);
            }
        }

        /// <summary>
        /// A field counts as exported when any entry of the export list names it.
        /// </summary>
        private bool IsClashPropertyFieldSelected(ClashPropertyField propertyField)
        {
            return clashServiceProperties.ClashPropertiesToExport.Any(x => x.Field == propertyField);
        }

        /// <summary>
        /// Returns the configured name of the first matching entry, or an empty string when the
        /// field is not exported.
        /// </summary>
        private string GetReportPropertyLabel(ClashPropertyField propertyField)
        {
            var clashProperty = clashServiceProperties.ClashPropertiesToExport.FirstOrDefault(x => x.Field == propertyField);
            return clashProperty is not null ? clashProperty.Name : string.Empty;
        }

        /// <summary>
        /// Creates the view state when it is missing, then replaces its selected elements with the
        /// converted list. The list is flattened per model into web API elements with the
        /// Navisworks source type.
        /// </summary>
        private void ConvertSelectedModelItems(ViewpointInput viewpoint, List<ModelItem> selectedElements)
        {
            var currentSelection = new SelectedElementsInfo()
            {
                SelectedElements = ConvertModelItemsToDocumentSelectedElements(selectedElements)
            };

            if (viewpoint.ViewpointViewState is null)
            {
                viewpoint.ViewpointViewState = new();
            }
            viewpoint.ViewpointViewState.SelectedElements = currentSelection.SelectedElements?.SelectMany(si => si.ToWebApiElementsList(SourceType.Navisworks))?.ToList();
        }

        /// <summary>
        /// Only a ClashResult is handled; anything else adds nothing and returns an empty list. It
        /// builds the comments (skipping Id 0), the viewpoint, the snapshot named "{guid}.jpg" and
        /// the element identifiers, then appends the clash to the clash group. The clash group must
        /// already exist on the issue.
        /// </summary>
        private IList<ModelItem> AddClashToIssue(IssueWithClashesAndViewpoints issue, SavedItem clashResult, ClashTest clashTest)
        {
            IList<ModelItem> clashSelectedElements = new List<ModelItem>();
            var clashResultEx = clashResult as ClashResult;
            if (clashResultEx != null)
            {
                var comments = new List<ClashCommentInput>();
                foreach (Comment comment in clashResultEx.Comments)
                {
                    if (comment.Id != 0)
                    {
                        comments.Add(new ClashCommentInput()
                        {
                            UniqueId = comment.Id.ToString(),
                            Author = comment.ToAuthorName(),
                            Date = comment.CreationDate.GetValueOrDefault(),
                            Content = comment.Body
                        });
                    }
                }

                // Makes this clash the current issue in Navisworks and captures the view, so the
                // active view changes as a side effect.
                var viewpointResult = GetViewpoint(clashResultEx, clashTest);

                var clash = new ClashInput()
                {
                    UniqueId = clashResultEx.Guid.ToString("B"),
                    Version = clashServiceProperties.Version.ToString(),
                    Position = global::Autodesk.Navisworks.Api.Application.ActiveDocument.GetExportablePoint3D(clashResultEx.Center).ToWebApiPoint3D(),
                    Comments = comments,
                    Viewpoint = viewpointResult.Item1.ToWebApiViewpointInput()
                };

                if (clash.Viewpoint.ViewpointViewState != null)
                {
                    clash.Viewpoint.ViewpointViewState.HiddenElements = viewpointResult.Item2.HiddenElements;
                    clash.Viewpoint.ViewpointViewState.HiddenModels = viewpointResult.Item2.HiddenModels;
                }

                issue.ViewpointsSnapshots.Add(new()
                {
                    Snapshot = viewpointResult.Item1.Snapshot,
                    Filename = clash.UniqueId + ".jpg"
                });

                clashSelectedElements = GetClashSelectedElements(clashResultEx, clash);


                issue.IssueWithClash.ClashGroup.Clashes.Add(clash);
            }


            return clashSelectedElements;
        }

        /// <summary>
        /// Selects the test and result as the current clash issue and loads its view, then captures
        /// a viewpoint from the active view. A single clash takes camera data there and its
        /// snapshot from the COM index, while a group takes snapshot and camera together. Returns
        /// the applied viewpoint and the pending view state.
        /// </summary>
        private Tuple<IssueViewpoint, ViewpointViewStateDetail> GetViewpoint(SavedItem clashResult, ClashTest clashTest)
        {
            var state = LcOpState.GetActiveInstance();
            var highlighter = LcClClashResultHighlighter.GetInstance(state);
            var restoreAnimation = false;

            // Transition animation is switched off so the view is already in its final position
            // when it is captured.
            if (highlighter.DisplaySettings is not null && highlighter.DisplaySettings.AnimateTransitions)
            {
                highlighter.DisplaySettings.AnimateTransitions = false;
                restoreAnimation = true;
            }

            var currentClashIssue = LcClCurrentIssue.GetInstance(state);
            currentClashIssue.SetCurrentTest(clashTest);
            currentClashIssue.SetCurrentIssueFromSavedItem(clashResult, 0, false, false);
            highlighter.LoadCurrentResultView();

            // Runs after the result view has been loaded. A null provider also fails this type
            // test and throws.
            if (clashServiceProperties.ModelInformationProvider is not NavisworksModelInformationProvider navisworksModelInformationProvider)
            {
                throw new InvalidOperationException($"ModelInformationProvider should not be null and be of type {nameof(NavisworksModelInformationProvider)}.");
            }

            var restoreSetting = false;

            // When other items are hidden but not dimmed, dimming is switched on for the capture.
            // The finally block switches it back off.
            if (highlighter.DisplaySettings is not null && highlighter.DisplaySettings.HideOther && !highlighter.DisplaySettings.DimOther)
            {
                highlighter.DisplaySettings.DimOther = true;
                restoreSetting = true;
            }

            var includeSnapshot = clashResult is ClashResult;

            var newViewpointVm = default(ViewpointViewModel);
            try
            {
                newViewpointVm = includeSnapshot
                    ? navisworksModelInformationProvider.BuildViewpointFromActiveView(new ModelViewInformationRequested()
                        .IncludeCameraInformation())
                    : navisworksModelInformationProvider.BuildViewpointFromActiveView(new ModelViewInformationRequested()
                        .IncludeSnapshotAndCameraInformation(true));
            }
            finally
            {
                // The finally block restores only the settings that were changed, even when
                // building the viewpoint throws.
                if (highlighter.DisplaySettings is not null)
                {
                    if (restoreSetting)
                    {
                        highlighter.DisplaySettings.DimOther = false;
                    }

                    if (restoreAnimation)
                    {
                        highlighter.DisplaySettings.AnimateTransitions = true;
                    }
                }
            }

            // The view state is read into the same view model after the display settings are back
            // to normal.
            if (clashServiceProperties.ClashToIssueSettings.IsSaveViewState)
            {
                clashServiceProperties.Context.ReportProgress.ChangeCurrentStep(Resources.Progress_CreateClashIssues_RetrievingViewStateStep);

                navisworksModelInformationProvider.UpdateViewpointFromActiveView(
                    new ModelViewInformationRequested()
                        .IncludeViewState(true),
                    newViewpointVm
                );
            }


            if (includeSnapshot)
            {
                // The cast cannot yield null here, since includeSnapshot is true only for a
                // ClashResult.
                newViewpointVm = GenerateSnapshotFromComDictionary(newViewpointVm, clashResult as ClashResult);
            }

            // Callers copy HiddenElements and HiddenModels from the second item into the converted
            // viewpoint.
            return new Tuple<IssueViewpoint, ViewpointViewStateDetail>(newViewpointVm.ApplyChanges(), newViewpointVm.PendingUpdateData.ViewState);
        }

        /// <summary>
        /// Tries the guid key first, which matches results indexed through a companion comment,
        /// then the name-and-bounds key. When neither is found the view model is returned without a
        /// new snapshot.
        /// </summary>
        private ViewpointViewModel GenerateSnapshotFromComDictionary(ViewpointViewModel newViewpointVm, ClashResult clash)
        {
            if (comResultsDictionary.TryGetValue(clash.Guid.ToString("B"), out InwOclTestResult2 result))
            {
                GetSnapshotFromComApi(result, newViewpointVm);
                return newViewpointVm;
            }
            if (comResultsDictionary.TryGetValue(GetUniqueStringFromClashResult(clash), out result))
            {
                GetSnapshotFromComApi(result, newViewpointVm);
                return newViewpointVm;
            }
            return newViewpointVm;
        }

        /// <summary>
        /// The picture height is half the larger thumbnail side, and the width is that height times
        /// the view's aspect ratio. For an 800 by 600 thumbnail and an aspect ratio of 1.5 that
        /// gives 400 high and 600 wide.
        /// </summary>
        private void GetSnapshotFromComApi(InwOclTestResult2 clResult, ViewpointViewModel newViewpointVm)
        {
            var issueThumbnailSize = ViewpointHelper.GetIssueThumbnailSize();
            var currentCameraViewpointAspectRatio = global::Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value.AspectRatio;
            var pictureSize = Math.Max(issueThumbnailSize.Width, issueThumbnailSize.Height) / 2;

            dynamic picture = clResult?
                .CreatePicture(null, Type.Missing, (int)pictureSize * currentCameraViewpointAspectRatio, (int)pictureSize, Type.Missing);

            // The palette and bitmap handles of the COM picture become a GDI+ Bitmap. Its JPEG
            // bytes become the view model's new snapshot.
            var hPalette = new IntPtr(picture?.hPal);
            var hBitmap = new IntPtr(picture?.Handle);

            using (Bitmap bmap = Image.FromHbitmap(hBitmap, hPalette))
            using (var stream = new MemoryStream())
            {
                bmap.Save(stream, ImageFormat.Jpeg);
                newViewpointVm.NewSnapshot = stream.ToArray();
            }
        }

        /// <summary>
        /// Handles Item1 and Item2 the same way and keeps each present item in the selection even
        /// when no unique id is found. The first id found is marked RevitElementId when it is a
        /// valid Revit unique id, or Other otherwise. The clash's viewpoint must already be set,
        /// because the selection is written into it.
        /// </summary>
        private IList<ModelItem> GetClashSelectedElements(ClashResult clashResult, ClashInput clash)
        {
            var clashSelectedElements = new List<ModelItem>();

            // Element 1.
            if (clashResult.Item1 != null)
            {
                var elementUniqueId = ItemUniqueIdExtractor.GetItemUniqueIds(clashResult.Item1).FirstOrDefault();
                if (elementUniqueId is not null)
                {
                    var idType = elementUniqueId.IsValidRevitUniqueId() ? Communication.ExternalServiceInterfaces.ElementIdentifierType.RevitElementId : Communication.ExternalServiceInterfaces.ElementIdentifierType.Other;
                    var elementIdentifier = new ElementIdentifier() { UniqueId = elementUniqueId, Type = idType };
                    clash.Element1 = elementIdentifier.ToApiElement();
                }

                clashSelectedElements.Add(clashResult.Item1);
            }

            // Element 2.
            if (clashResult.Item2 != null)
            {
                var elementUniqueId = ItemUniqueIdExtractor.GetItemUniqueIds(clashResult.Item2).FirstOrDefault();
                if (elementUniqueId is not null)
                {
                    var idType = elementUniqueId.IsValidRevitUniqueId() ? Communication.ExternalServiceInterfaces.ElementIdentifierType.RevitElementId : Communication.ExternalServiceInterfaces.ElementIdentifierType.Other;
                    var elementIdentifier = new ElementIdentifier() { UniqueId = elementUniqueId, Type = idType };
                    clash.Element2 = elementIdentifier.ToApiElement();
                }

                clashSelectedElements.Add(clashResult.Item2);
            }

            // Selection.
            if (clashSelectedElements.Any())
            {
                ConvertSelectedModelItems(clash.Viewpoint, clashSelectedElements);
            }

            return clashSelectedElements;
        }


        /// <summary>
        /// Groups the items by the model found through their ancestors and builds one entry per
        /// model. The entire-model flag comes from the first item's HasModel, and the element ids
        /// are all unique ids of the items in that group.
        /// </summary>
        private List<DocumentSelectedElements> ConvertModelItemsToDocumentSelectedElements(List<ModelItem> clashSelectedElements)
        {
            return clashSelectedElements.GroupBy(TreeNavigationUtils.FindItemModelByAncestors)
                .Select(x =>
            {
                var modelInterpreter = ModelInterpreters.ModelInterpreterFactory.CreateFromModel(x.Key);
                var modelUniqueId = x.Key.GetOrCreateModelUniqueId();
                var currentSelection = new DocumentSelectedElements(modelUniqueId, modelInterpreter.Guid)
                {
                    IsEntiereModelIncluded = x.First().HasModel,
                    ElementsId = x.SelectMany(ItemUniqueIdExtractor.GetItemUniqueIds).ToList()
                };

                return currentSelection;
            })
            .ToList();
        }

        /// <summary>
        /// Returns false whenever the status update setting is off. A single clash closes when its
        /// status is Approved or Resolved. A group needs that for its own status and for every
        /// child, so a Resolved group with one Active child stays open.
        /// </summary>
        private bool DetermineIfMustCloseClashGroupAssociatedIssue(ClashResultModel clashProperties, bool mustUpdateJalsaBexStatus)
        {
            if (!mustUpdateJalsaBexStatus)
            {
                return false;
            }

            bool shouldClose = clashStatusesMappedToJalsaBexClosedStatus.Contains(clashProperties.ClashResult.Status);

            var isSingleClash = !clashProperties.IsClashGroup;

            if (isSingleClash)
            {
                return shouldClose;
            }


            var clashResultGroup = (ClashResultGroup)clashProperties.ClashResult;
            shouldClose = shouldClose && clashResultGroup.Children.Cast<ClashResult>().All(c => clashStatusesMappedToJalsaBexClosedStatus.Contains(c.Status));

            return shouldClose;
        }
    }
}
