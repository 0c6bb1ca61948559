/*
 * Turns Navisworks clash detection results into issues. The user picks clash tests, result
 * statuses and report fields, and publishing builds one issue per clash group or per clash outside
 * a group. Publishing joins three views of the same results, all keyed by brace-formatted GUID
 * strings: an XML clash report written through the native report API (text, snapshots, comments),
 * the .NET API results (status, items, groups) and the COM API results (viewpoints). The .NET pass
 * writes each non-group result's GUID into a new comment so the COM pass can read it back, match
 * the result and delete that comment again. Issues are yielded lazily inside a Navisworks
 * transaction, and a temporary saved view whose anonymous view carries each clash camera is
 * removed when enumeration ends. CleanupState puts back the status flags' enabled state recorded
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Data;
using System.Xml.Serialization;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Interop.ComApi;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ModelInterpreters;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Common.BimModeling;
using PriraTix.JalsaBex.Common.Enums;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Serialization.XML;
using Xml2CSharp;
using Application = Autodesk.Navisworks.Api.Application;
using ClashResult = Autodesk.Navisworks.Api.Clash.ClashResult;
using ClashTest = Autodesk.Navisworks.Api.Clash.ClashTest;
using Comment = Autodesk.Navisworks.Api.Comment;
using Exchange = Xml2CSharp.Exchange;
using Image = System.Drawing.Image;
using Issue = PriraTix.JalsaBex.Data.ExternalServiceObjects.Issue;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    /// <summary>
    /// The constructor collects the tests, status flags and report fields that back the selection
    /// UI. Every publishing step then reads SelectedTests and the Selected flags of
    /// ClashStatusToExport and ClashPropertiesToExport, so all steps see the same selection only if
    /// it is left unchanged while publishing runs.
    /// </summary>
    public class ClashToIssueViewModel : IssueInformationViewModel
    {
        /// <summary>
        /// COM clash plugin found among the ComApiBridge state plugins and used to read the COM
        /// test results, which are matched to the selected tests by name. It stays null when the
        /// document has no clash tests, because the constructor returns before looking it up.
        /// </summary>
        private readonly InwOpClashElement clashDetectivePlugin;

        /// <summary>
        /// Service model that is also passed to the base constructor. PublishIssues hands the
        /// lazily built issues to its CreateIssues.
        /// </summary>
        private readonly JalsaBex.Addins.Common.ViewModels.Model model;

        /// <summary>
        /// Active document captured at construction. The .NET clash data and the comment edits go
        /// through this instance, while snapshots, camera and report export use
        /// Application.ActiveDocument or MainDocument at call time.
        /// </summary>
        private readonly Document navisworksDocument;

        /// <summary>
        /// Enabled state of each non-null clash status flag as it was at construction, keyed by
        /// flag, so CleanupState can restore any flag whose state has changed since.
        /// </summary>
        private readonly Dictionary<LcClStatusFlag, bool> originalStatusesEnabledState = new Dictionary<LcClStatusFlag, bool>();

        /// <summary>
        /// Major.minor.build file version of the assembly that defines JalsaBexViewModel, stamped
        /// on each exported Clash.
        /// </summary>
        private readonly Version version;

        /// <summary>
        /// Project rule on whether an issue group is mandatory. UseClashTestNameAsGroup falls back
        /// to it when switched off.
        /// </summary>
        private readonly bool projectSettingGroupMandatory;

        private bool useClashTestNameAsGroup;

        private bool mustUpdateJalsaBexStatus;

        private bool skipIssueCreationForClosedClashes;

        /// <summary>
        /// Lazily filled cache for MaxClashesByGroups; null until the first read.
        /// </summary>
        private int? maxClashesByGroups;

        /// <summary>
        /// Threshold above which GetGroupsWithTooManyClashes reports a group. The config value is
        /// parsed once and then cached, so this instance does not see later edits to the setting.
        /// </summary>
        public int MaxClashesByGroups
        {
            get
            {
                if (!this.maxClashesByGroups.HasValue)
                {
                    int maxClashesByGroupsValue;
                    // A missing maxClashesByGroups key gives null, which TryParse rejects. For
                    // example, "250" gives 250, while "0", "-5" or "abc" all take the fallback of
                    // 100 below.
                    if (int.TryParse(JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings["maxClashesByGroups"]?.Value, out maxClashesByGroupsValue) && maxClashesByGroupsValue > 0)
                    {
                        this.maxClashesByGroups = maxClashesByGroupsValue;
                    }
                    else
                    {
                        this.maxClashesByGroups = 100; // Just in case (and we shouldn't have to do this... normally only a user mistake will cause this) a silly value is put in the config... fall back to 100 as max number of issues
                    }
                }

                return this.maxClashesByGroups.Value;
            }
        }

        /// <summary>
        /// Navisworks statuses treated as closed. A clash that is Approved or Resolved (and, for a
        /// group, every child too) gets MustCloseAssociatedIssue set when status updating is on.
        /// </summary>
        private readonly HashSet<ClashResultStatus> clashStatusesMappedToJalsaBexClosedStatus = new HashSet<ClashResultStatus>(new[]
        {
            ClashResultStatus.Approved, ClashResultStatus.Resolved
        });

        /// <summary>
        /// Whether issues should be closed for clashes in a closed status. Without close permission
        /// a true value is ignored and no PropertyChanged is raised. False is always accepted.
        /// </summary>
        public bool MustUpdateJalsaBexStatus
        {
            get => this.mustUpdateJalsaBexStatus;
            set
            {
                if (value && !this.CanUserCloseIssues)
                {
                    return;
                }

                this.mustUpdateJalsaBexStatus = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copied onto each ClashGroup as it is built. As with MustUpdateJalsaBexStatus, a true
        /// value is dropped when the user lacks close permission.
        /// </summary>
        public bool SkipIssueCreationForClosedClashes
        {
            get => this.skipIssueCreationForClosedClashes;
            set
            {
                if (value && !this.CanUserCloseIssues) // Do not allow if user does not have permission
                {
                    return;
                }

                this.skipIssueCreationForClosedClashes = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// When on, GetIssuesToPublish replaces each issue's group with its clash test name, so the
        /// group field no longer needs filling in. When off, whether the group is required goes
        /// back to the project setting. The setter writes IssueDetails.GroupRequired on every set,
        /// even if the value has not changed.
        /// </summary>
        public bool UseClashTestNameAsGroup
        {
            get => this.useClashTestNameAsGroup;
            set
            {
                this.useClashTestNameAsGroup = value;
                if (this.useClashTestNameAsGroup)
                {
                    this.IssueDetails.GroupRequired = false;
                }
                else
                {
                    this.IssueDetails.GroupRequired = this.projectSettingGroupMandatory;
                }

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read once from the project details in the constructor. It gates the two status-related
        /// setters.
        /// </summary>
        public bool CanUserCloseIssues { get; }

        /// <summary>
        /// WPF default collection view over ClashPropertiesToExport. GetDefaultView returns the
        /// view shared by every binding to that collection, so sorting or filtering applied through
        /// it shows in all of them.
        /// </summary>
        public ICollectionView OrderedReportProperties { get; set; }

        public override string WindowTitle
        {
            get { return Resources.ClashToIssue_WindowTitle; }
        }

        /// <summary>
        /// One model per ClashTest in the document, in document order. It stays empty when there
        /// are no tests.
        /// </summary>
        public ObservableCollection<ClashTestModel> NavisworksClashTests { get; }

        public ObservableCollection<ClashPropertyModel> ClashPropertiesToExport { get; }

        public ObservableCollection<ClashStatusModel> ClashStatusToExport { get; }

        /// <summary>
        /// Tests chosen by the user. The report selector, the .NET and COM dictionaries, the
        /// too-many-clashes check and the issue count all iterate this collection.
        /// </summary>
        public ObservableCollection<ClashTestModel> SelectedTests { get; }

        /// <summary>
        /// CanUserCloseIssues is assigned before the two status defaults because their setters
        /// check it. UseClashTestNameAsGroup is not set here, so GroupRequired keeps its current
        /// value until the user toggles that option.
        /// </summary>
        public ClashToIssueViewModel(JalsaBex.Addins.Common.ViewModels.Model model, int projectId, JalsaBexViewModel jalsaBexViewModel, SourceType creationSource)
        : base(model, projectId, jalsaBexViewModel, IssueEditMode.Create)
        {
            this.NavisworksClashTests = new ObservableCollection<ClashTestModel>();
            this.ClashPropertiesToExport = new ObservableCollection<ClashPropertyModel>();
            this.ClashStatusToExport = new ObservableCollection<ClashStatusModel>();
            this.SelectedTests = new ObservableCollection<ClashTestModel>();

            this.model = model;
            this.navisworksDocument = Application.ActiveDocument;
            this.version = GetAddinsCommonVersion();

            this.Source = creationSource;

            this.OrderedReportProperties = CollectionViewSource.GetDefaultView(this.ClashPropertiesToExport);

            this.CanUserCloseIssues = jalsaBexViewModel.ProjectDetails.CanUserCloseIssues;
            // Both defaults go through the setters. Without permission they stay false; with
            // permission, closing issues and skipping closed clashes start switched on.
            this.MustUpdateJalsaBexStatus = this.CanUserCloseIssues; // Only default to updating status if user has permission
            this.SkipIssueCreationForClosedClashes = this.CanUserCloseIssues; // by default skip if user has permission
            // Read only after the setters above, and used later by the UseClashTestNameAsGroup
            // setter.
            this.projectSettingGroupMandatory = this.IssueDetails.Project.IssueMandatoryAttributes.IssueGroup;

            // Cast to DocumentClash to reach TestsData, the saved clash tests of the document.
            DocumentClash documentClash = (DocumentClash)this.navisworksDocument.Clash;
            DocumentClashTests documentClashTests = documentClash.TestsData;

            // With no tests the constructor returns here: the COM plugin stays null, and the
            // status and field lists stay empty.
            if (!documentClashTests.Tests.Any())
            {
                return;
            }

            // Takes the first COM plugin that implements InwOpClashElement. FirstOrDefault gives
            // null if none is loaded.
            this.clashDetectivePlugin = ComApiBridge.State.Plugins().OfType<InwOpClashElement>().FirstOrDefault();

            foreach (ClashTest clashTest in documentClashTests.Tests.OfType<ClashTest>())
            {
                this.NavisworksClashTests.Add(new ClashTestModel(clashTest));
            }

            this.InitializeClashPropertiesToExport();
            this.InitializeClashStatusesToExport();
        }

        /// <summary>
        /// Lists each clash group in the selected tests whose status is selected and whose child
        /// count exceeds MaxClashesByGroups. The key is "test \ group" and the value is the child
        /// count. For example, with the limit at 100, an Active group "Level 2" holding 130 clashes
        /// in test "MEP" gives the entry "MEP \ Level 2" = 130 when Active is selected.
        /// Dictionary.Add throws if two such groups share a display name within one test.
        /// </summary>
        public Dictionary<string, int> GetGroupsWithTooManyClashes()
        {
            var selectedStatuses = this.ClashStatusToExport.Where(cs => cs.Selected).Select(cs => cs.Status).ToList();
            Dictionary<string, int> groupsWithTooManyClashes = new Dictionary<string, int>();

            // Find all results 
            foreach (ClashTestModel selectedTest in this.SelectedTests)
            {
                // Children?.Count is null for a group without a children collection. The
                // comparison is then false, so such a group is never listed.
                foreach (ClashResultGroup group in selectedTest.ClashGroups.Where(theGroup => selectedStatuses.Any(status => status == theGroup.Status) && theGroup.Children?.Count > this.MaxClashesByGroups))
                {
                    groupsWithTooManyClashes.Add($"{selectedTest.Name} \\ {group.DisplayName}", group.Children.Count);
                }
            }

            return groupsWithTooManyClashes;
        }

        /// <summary>
        /// Builds one status model per Navisworks clash status flag index and records each flag's
        /// enabled state for CleanupState.
        /// </summary>
        private void InitializeClashStatusesToExport()
        {
            // The flag index is kept on the model; GetIssuesToCreateCount later casts it to
            // ClashResultStatus.
            for (int flag = 0; flag < LcClClashReport.NumStatusFlags(); flag++)
            {
                LcClStatusFlag lcClStatusFlag = LcClClashReport.GetStatusFlag(flag);
                // Indices without a flag give null and are skipped, so ClashStatusToExport can
                // hold fewer entries than NumStatusFlags.
                if (lcClStatusFlag != null)
                {
                    this.ClashStatusToExport.Add(new ClashStatusModel(flag, lcClStatusFlag));

                    // Preserve original statuses
                    this.originalStatusesEnabledState.Add(lcClStatusFlag, lcClStatusFlag.GetEnabled());
                }
            }
        }

        /// <summary>
        /// Builds the selectable report fields from two comma-separated index lists in the app
        /// config, clashReportRequiredIds and clashReportHiddenIds. Each entry goes through
        /// int.Parse, so a blank entry (such as one left by a trailing comma) or a non-number
        /// throws FormatException, and the exception leaves the constructor.
        /// </summary>
        private void InitializeClashPropertiesToExport()
        {
            Configuration configuration = JalsaBexUserControl.JalsaBexConfiguration;
            var requiredIds = new HashSet<int>();
            {
                KeyValueConfigurationElement requiredSetting = configuration.AppSettings.Settings["clashReportRequiredIds"];
                if (requiredSetting != null)
                {
                    string[] requiredIdsSplit = requiredSetting.Value.Split(',');
                    foreach (string requiredId in requiredIdsSplit)
                    {
                        requiredIds.Add(int.Parse(requiredId));
                    }
                }
            }

            var hiddenIds = new HashSet<int>();
            {
                KeyValueConfigurationElement hiddenSetting = configuration.AppSettings.Settings["clashReportHiddenIds"];
                if (hiddenSetting != null)
                {
                    string[] hiddenIdsSplit = hiddenSetting.Value.Split(',');
                    foreach (string hiddenId in hiddenIdsSplit)
                    {
                        hiddenIds.Add(int.Parse(hiddenId));
                    }
                }
            }

            // Example with required "3" and hidden "3,5": index 5 is skipped here; index 3 gets a
            // selected, locked model that is then not added because it is hidden; index 4 is added
            // unlocked. A hidden field never reaches ClashPropertiesToExport, so
            // IsClashPropertyFieldSelected reports it as not selected and its data is left out of
            // issue descriptions.
            for (int flag = 0; flag < LcClClashReport.NumReportFields(); flag++)
            {
                bool isHidden = hiddenIds.Contains(flag);
                bool isRequired = requiredIds.Contains(flag);
                if (isHidden && !isRequired)
                {
                    continue;
                }

                // Indices for which the report has no field give null and are dropped.
                LcClReportField reportField = LcClClashReport.GetReportField(flag);
                if (reportField != null)
                {
                    ClashPropertyModel model = new ClashPropertyModel(flag, reportField);
                    // Required fields are forced on and marked Locked.
                    if (requiredIds.Contains(flag))
                    {
                        model.Selected = true;
                        model.Locked = true;
                    }

                    if (!isHidden)
                    {
                        this.ClashPropertiesToExport.Add(model);
                    }
                }
            }
        }

        private static Version GetAddinsCommonVersion()
        {
            // Because JalsaBexViewModel is defined in PriraTix.JalsaBex.Addins.Common
            Assembly assemblyASingleFileInTheAssemblyMightBeLoadedIntoTheAppdomain = typeof(Common.ViewModels.JalsaBexViewModel).Assembly;
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assemblyASingleFileInTheAssemblyMightBeLoadedIntoTheAppdomain.Location);
            return new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart);
        }

        /// <summary>
        /// Builds the GUID selector passed to WriteReport. The exported XML then holds, for the
        /// selected tests, the plain results whose status is selected and every clash group
        /// together with its matching children.
        /// </summary>
        private LcClashReportResultSelector GetResultSelector()
        {
            var statusesToInclude = this.ClashStatusToExport.Where(cs => cs.Selected).Select(x => x.Status).ToList();
            var selection = new LcClashReportResultSelector();
            foreach (ClashTestModel clashTestModel in this.SelectedTests)
            {
                AddTestResultsToSelection(clashTestModel.ClashTest, selection, statusesToInclude);
            }

            return selection;
        }

        /// <summary>
        /// Walks a test or group recursively. A plain result is added only when its status is
        /// selected; any other child, such as a clash group, is added whatever its own status and
        /// then descended into. So a Resolved group holding New clashes is still exported when only
        /// New is selected.
        /// </summary>
        private static void AddTestResultsToSelection(GroupItem clashTest, LcClashReportResultSelector selection, List<ClashResultStatus> statusesToInclude)
        {
            foreach (SavedItem savedItem in clashTest.Children)
            {
                if (savedItem is ClashResult clashResult && !statusesToInclude.Contains(clashResult.Status))
                {
                    continue;
                }

                selection.AddGuid(savedItem.Guid);
                // Only groups have children to visit. The recursion passes the same selection and
                // status list, so nested groups are handled the same way.
                if (savedItem is ClashResultGroup) // Need to query explicitly only for the clash result group children
                {
                    AddTestResultsToSelection(savedItem as ClashResultGroup, selection, statusesToInclude);
                }
            }
        }

        /// <summary>
        /// Iterator: nothing runs until the caller enumerates it, which PublishIssues does through
        /// model.CreateIssues while its transaction is open. Each pass takes one entry from the
        /// .NET dictionary, turns it into an issue and removes it. Processing a group also removes
        /// its children, so a clash inside a group is not turned into an issue of its own. The
        /// finally removes the temporary saved view when the enumerator finishes, is disposed or
        /// throws.
        /// </summary>
        protected override IEnumerable<Issue> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
        {
            try
            {
                // A null context means the user cancelled during the export or while the
                // dictionaries were being built, so no issue is produced.
                ClashToIssueContext clashContext = this.InitializeClashToIssueContext(reportProgress);
                if (clashContext == null)
                {
                    yield break;
                }

                // Runs until every .NET result has been used; each pass removes at least the
                // current entry.
                while (clashContext.ClashResultsDotNetyByGuid.Keys.Any())
                {
                    if (clashContext.CancellationToken.IsCancellationRequested)
                    {
                        yield break;
                    }

                    // Clash groups have to be added first
                    var clashGroup = clashContext.ClashResultsDotNetyByGuid.FirstOrDefault(c => c.Value.IsClashGroup);
                    // FirstOrDefault on a dictionary yields a default KeyValuePair with a null key
                    // when no group is left, and that null key is how the group case is told
                    // apart. Groups are taken first so that their children are removed before the
                    // loop can pick them up as standalone clashes.
                    bool hasGroup = clashGroup.Key != null;
                    // With no group left, any remaining plain result becomes a single-clash issue.
                    string currentClashGuid = hasGroup ? clashGroup.Key : clashContext.ClashResultsDotNetyByGuid.First().Key;

                    ClashResultModel clashProperties = clashContext.ClashResultsDotNetyByGuid[currentClashGuid];
                    // Each issue starts from the details the user filled in and then gets its
                    // clash-specific group, description, title and clash data.
                    Issue issue = this.CreateIssueFromIssueDetails();
                    if (this.UseClashTestNameAsGroup)
                    {
                        issue.Group = clashProperties.ClashTestName;
                    }

                    // Only the test GUID is kept on the issue's clash test.
                    var clashTest = new JalsaBex.Data.ExternalServiceObjects.ClashTest() // Need to keep the test data so that we can be able to update state and clashes later
                                      {
                                          UniqueId = clashProperties.ClashTestGuid
                                      };
                    // Name becomes the issue title below. MustCloseAssociatedIssue is worked out
                    // from the Navisworks statuses of this result.
                    var clashGroupInfo = new ClashGroup
                                         {
                                             Name = clashProperties.ClashResult.DisplayName,
                                             ClashTest = clashTest,
                                             MustCloseAssociatedIssue = this.DetermineIfMustCloseClashGroupAssociatedIssue(clashProperties),
                                             SkipIssueCreationForClosedClashes = this.SkipIssueCreationForClosedClashes
                                         };

                    if (hasGroup)
                    {
                        this.ProcessClashGroup(clashContext, clashGroupInfo, clashProperties, issue);
                    }
                    else
                    {
                        this.ProcessClashNotInGroup(clashContext, currentClashGuid, issue, clashGroupInfo, clashProperties);
                    }

                    // Assigned after processing, because ProcessClashGroup and
                    // ProcessClashNotInGroup fill in the clashes, viewpoint and comments of
                    // clashGroupInfo.
                    issue.ClashGroup = clashGroupInfo;
                    issue.Title = clashGroupInfo.Name;
                    // The current entry is removed only when the consumer asks for the next issue.
                    // If enumeration stops here, the entry simply stays in the discarded context.
                    yield return issue;

                    // We are done with this processed element...
                    clashContext.ClashResultsDotNetyByGuid.Remove(currentClashGuid);
                }
            }
            finally
            {
                DeleteAnonViewIfExists();
            }
        }

        /// <summary>
        /// Returns false at once when status updating is off. For a single clash it is true when
        /// the status is Approved or Resolved; for a group, the group and every one of its children
        /// must be. For example, an Approved group with children Resolved and Active gives false,
        /// because Active is not a closed status.
        /// </summary>
        private bool DetermineIfMustCloseClashGroupAssociatedIssue(ClashResultModel clashProperties)
        {
            if (!this.MustUpdateJalsaBexStatus) // Shortcut since we don't really need to perform this check at all if user chose not to update status
            {
                return false;
            }

            bool topClashResultNavisworksStatusIsSigned = this.clashStatusesMappedToJalsaBexClosedStatus.Contains(clashProperties.ClashResult.Status);
            bool mustCloseAssociatedIssue;
            if (!clashProperties.IsClashGroup)
            {
                mustCloseAssociatedIssue = topClashResultNavisworksStatusIsSigned;
            }
            else
            {
                ClashResultGroup clashResultGroup = (ClashResultGroup)clashProperties.ClashResult;
                // Requires every child to be a plain ClashResult, since Cast throws otherwise. All
                // is true for an empty group, which leaves the decision to the group's own status.
                mustCloseAssociatedIssue = topClashResultNavisworksStatusIsSigned && clashResultGroup.Children.Cast<ClashResult>().All(c => this.clashStatusesMappedToJalsaBexClosedStatus.Contains(c.Status));
            }

            return mustCloseAssociatedIssue;
        }

        /// <summary>
        /// Handles a single clash outside any group. Its report text becomes the description, and
        /// the clash is added with its COM result (for the camera) and its exported snapshot.
        /// </summary>
        private void ProcessClashNotInGroup(ClashToIssueContext clashContext, string currentClashGuid, Issue issue, ClashGroup clashGroup, ClashResultModel firstLevelNetProperties)
        {
            // Both indexers throw KeyNotFoundException if the GUID is missing. The report
            // dictionary needs the result to be in the exported XML; the COM dictionary needs the
            // GUID comment written by CreateClashResultsNetDictionaryByGuid to have been found on
            // the COM side.
            ClashResultReportProperty firstLevelReportProperties = clashContext.ClashResultsReportByGuid[currentClashGuid];
            issue.Description = firstLevelReportProperties.Properties;
            this.AddClashToClashGroup(clashContext, clashGroup, (ClashResult)firstLevelNetProperties.ClashResult, clashContext.ClashResultsComByGuid[currentClashGuid].Result, firstLevelReportProperties.ImagePath);
        }

        /// <summary>
        /// Builds a group issue. It has one viewpoint for the group, one Clash per child whose
        /// status is selected, a description joining the children's report texts, the union of
        /// their elements as the group selection, and the group's own comments. Each processed
        /// child is removed from the .NET dictionary so GetIssuesToPublish does not make a separate
        /// issue of it.
        /// </summary>
        private void ProcessClashGroup(ClashToIssueContext clashContext, ClashGroup clashGroup, ClashResultModel firstLevelNetProperties, Issue issue)
        {
            ClashResultGroup group = (ClashResultGroup)firstLevelNetProperties.ClashResult;

            // building group unique id because net api returns an invalid guid... and we might need to search it in the report's ('CW data file') dictionary, for instance
            clashGroup.UniqueId = ((GroupItem)firstLevelNetProperties.ClashResult).Guid.ToString("B");

            StringBuilder issueGroupDescription = new StringBuilder();
            // UniqueId uses the brace "B" format so it matches the keys of the report and COM
            // dictionaries. The COM dictionary only holds results whose last comment parsed as a
            // GUID, and the .NET pass writes no comment on groups, so TryGetValue is used and a
            // miss leaves clashGroupTestResult null.
            clashContext.ClashResultsComByGuid.TryGetValue(clashGroup.UniqueId, out ComTestResult clashGroupTestResult);

            ClashResultReportProperty firstLevelReportProperties = clashContext.ClashResultsReportByGuid[clashGroup.UniqueId];
            // With a null COM result the viewpoint gets only the group snapshot from the report
            // image, and no camera.
            IssueViewpoint groupIssueViewpoint = this.GetViewpointForClashResult(clashGroupTestResult?.Result, firstLevelReportProperties.ImagePath, clashContext.AnonView);

            // In that case the group is made the current result of its test and its result view is
            // loaded, and the camera is then taken from the active document's current viewpoint.
            if (clashGroupTestResult == null) // Means it is a group from the top level of the clash test (not clash within group)
            {
                var state = LcOpState.GetActiveInstance();
                var highlighter = LcClClashResultHighlighter.GetInstance(state);
                var currentIssue = LcClCurrentIssue.GetInstance(state);
                currentIssue.SetCurrentTest(firstLevelNetProperties.ClashTest);
                currentIssue.SetCurrentIssueFromSavedItem((ClashResultGroup)firstLevelNetProperties.ClashResult, 0, false);
                highlighter.LoadCurrentResultView();
                groupIssueViewpoint.CameraInformation = NavisworksHelpers.GenerateCameraInformation(Application.ActiveDocument, Application.ActiveDocument.CurrentViewpoint.Value);
            }

            clashGroup.IssueViewpoint = groupIssueViewpoint;

            List<ModelItem> groupSelectedElements = new List<ModelItem>();
            // Children with an unselected status are left out of this issue. They were never put
            // in the .NET dictionary, so they never become issues either.
            foreach (ClashResult clash in group.Children.Cast<ClashResult>().Where(cr => clashContext.SelectedStatuses.Contains(cr.Status)))
            {
                string key = clash.Guid.ToString("B");
                // Each selected child must exist in both the report and the COM dictionaries;
                // otherwise the indexer throws KeyNotFoundException and enumeration stops.
                var clashResultReportProperty = clashContext.ClashResultsReportByGuid[key];
                var comTestResult = clashContext.ClashResultsComByGuid[key];

                // Each child adds a block made of "Clash: name", its report text, a "---"
                // separator and a blank line.
                issueGroupDescription.AppendLine($"Clash: {clash.DisplayName}");
                issueGroupDescription.AppendLine(clashResultReportProperty.Properties);
                issueGroupDescription.AppendLine("---");
                issueGroupDescription.AppendLine();
                // Passing groupSelectedElements makes AddClashToClashGroup add both clash items to
                // the group-wide list as well as to the clash's own selection.
                this.AddClashToClashGroup(clashContext, clashGroup, clash, comTestResult.Result, clashResultReportProperty.ImagePath, groupSelectedElements);
                // Removing the child here is what stops it from later being picked as a standalone
                // issue.
                clashContext.ClashResultsDotNetyByGuid.Remove(key);
            }

            issue.Description = issueGroupDescription.ToString();
            // Set only when at least one child contributed an item; otherwise the group viewpoint
            // has no compressed selection.
            if (groupSelectedElements.Any())
            {
                SelectedElementsInfo selectedElementsInfo = new SelectedElementsInfo() { SelectedElements = this.ConvertModelItemsToDocumentSelectedElements(groupSelectedElements) };
                CompressedDataContractSerializer<SelectedElementsInfo> serializer = new CompressedDataContractSerializer<SelectedElementsInfo>();
                clashGroup.IssueViewpoint.CompressedSelectedElements = serializer.Serialize(selectedElementsInfo);
            }

            // The group takes view state and hidden elements from its first clash. With no
            // selected child, FirstOrDefault gives null and both stay null.
            if (this.IssueDetails.SaveViewState)
            {
                clashGroup.IssueViewpoint.ViewState = clashGroup.Clashes.FirstOrDefault()?.Viewpoint.ViewState;
                clashGroup.IssueViewpoint.CompressedHiddenElements = clashGroup.Clashes.FirstOrDefault()?.Viewpoint.CompressedHiddenElements;
            }

            // Group-level Navisworks comments are copied with their id, body, creation date and
            // author.
            foreach (Comment comment in group.Comments)
            {
                clashGroup.Comments.Add(new ClashGroupComment
                                        {
                                            UniqueId = comment.Id.ToString(),
                                            Content = comment.Body,
                                            Date = comment.CreationDate,
                                            Author = comment.Author
                                        });
            }
        }

        /// <summary>
        /// Removes the last saved view if it carries the temporary name set in
        /// InitializeClashToIssueContext. Only the last view is checked, so the temporary view
        /// stays in place if another saved view was added after it.
        /// </summary>
        private static void DeleteAnonViewIfExists()
        {
            var state = ComApiBridge.State;
            if (state.SavedViews().Count == 0)
            {
                return;
            }

            var newView = state.SavedViews().Last();
            if (newView.name == "temp-view")
            {
                state.SavedViews().RemoveLast(); // Remove hack as possible
            }
        }

        /// <summary>
        /// Runs the preparation steps in a fixed order and returns null at each cancellation
        /// checkpoint. It exports the XML report, parses it, collects the .NET results (which adds
        /// the GUID comments), then collects the COM results (which reads and removes them). The
        /// report is written before any GUID comment is added, so the exported comments do not
        /// include them. The COM pass depends on the comments written by the .NET pass, so those
        /// two calls cannot be swapped.
        /// </summary>
        private ClashToIssueContext InitializeClashToIssueContext(IProgress<ReportProgress> reportProgress)
        {
            CancellationToken cancellationToken = this.PublishCancelTokenSource.Token;

            ClashToIssueContext clashContext = new ClashToIssueContext(reportProgress, cancellationToken)
                                               {
                                                   SelectedStatuses = new HashSet<ClashResultStatus>(this.ClashStatusToExport.Where(cs => cs.Selected).Select(cs => cs.Status))
                                               };
            // ExportReport can itself cancel PublishCancelTokenSource from Navisworks progress
            // events, and the check below picks that up.
            string reportPath = this.ExportReport(reportProgress, clashContext.CancellationToken);

            // Cancel issue creation properly if the user stop the export
            if (clashContext.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Parsing stops early on cancellation and returns a partial dictionary, which is why
            // the token is checked again.
            clashContext.ClashResultsReportByGuid = this.CreateClashResultsFromXmlReportByGuid(reportPath, reportProgress, cancellationToken);

            // Cancel issue creation properly if the user stop the creation of the Clash Results dictionary after the export
            if (clashContext.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // There is no checkpoint between these two calls; the COM pass checks the token itself
            // on every result.
            clashContext.ClashResultsDotNetyByGuid = this.CreateClashResultsNetDictionaryByGuid(reportProgress, cancellationToken);
            clashContext.ClashResultsComByGuid = this.CreateClashResultsComDictionaryByGuid(reportProgress, cancellationToken);

            // Cancel issue creation properly if the user stop the creation of the COM Clash results dictionary
            if (clashContext.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // 2022: Soft horrible hack to allow us to get the property viewpoint and others
            var state = ComApiBridge.State;
            // A COM anonymous view, wrapped in a saved view, gives GetViewpointForClashResult a
            // place to load each result's viewpoint and convert it to a .NET Viewpoint. The saved
            // view is removed by DeleteAnonViewIfExists.
            var anonview = (InwOpAnonView)state.ObjectFactory(nwEObjectType.eObjectType_nwOpAnonView, null, null);
            var newView = (InwOpView)state.ObjectFactory(nwEObjectType.eObjectType_nwOpView, Type.Missing, Type.Missing);
            newView.name = "temp-view";
            anonview.ViewPoint.RenderStyle = nwERenderStyle.eRenderStyle_WIRE_RENDER;
            newView.anonview = anonview;
            // The view is appended at the end of the saved views, and DeleteAnonViewIfExists
            // relies on both this name and this last position.
            state.SavedViews().Add(newView);
            clashContext.AnonView = anonview;

            return clashContext;
        }

        /// <summary>
        /// Overload for single clashes. The throwaway list takes the group-wide element collection,
        /// which nothing reads afterwards.
        /// </summary>
        private void AddClashToClashGroup(ClashToIssueContext clashContext, ClashGroup clashGroup, ClashResult clashResult, InwOclTestResult comResult, string clashImagePath)
        {
            this.AddClashToClashGroup(clashContext, clashGroup, clashResult, comResult, clashImagePath, new List<ModelItem>());
        }

        /// <summary>
        /// Builds one exported Clash from a .NET result and its COM counterpart and appends it to
        /// clashGroup.Clashes. It records the file version, brace GUID, centre point, viewpoint
        /// with snapshot, the first unique id of each clashing item, the items as a compressed
        /// selection, and the result's comments. With SaveViewState on, the viewpoint is then
        /// refreshed with view state through the model information provider.
        /// </summary>
        private void AddClashToClashGroup(ClashToIssueContext clashContext, ClashGroup clashGroup, ClashResult clashResult, InwOclTestResult comResult, string clashImagePath, List<ModelItem> groupSelectedElements)
        {
            List<ModelItem> clashSelectedElements = new List<ModelItem>();
            JalsaBex.Data.ExternalServiceObjects.Clash clash = new JalsaBex.Data.ExternalServiceObjects.Clash
                                                               {
                                                                   Version = this.version,
                                                                   UniqueId = clashResult.Guid.ToString("B"),
                                                                   Position = NavisworksHelpers.GetExportablePoint3D(Application.ActiveDocument, clashResult.Center),
                                                                   Viewpoint = this.GetViewpointForClashResult(comResult, clashImagePath, clashContext.AnonView)
                                                               };

            // Find the first element and add selected elements of the first element
            if (clashResult.Item1 != null)
            {
                // Only the first of the item's unique ids is stored. An id that passes the Revit
                // unique id check is tagged Revit; any other id is tagged Navisworks.
                List<string> uniqueIds = ItemUniqueIdExtractor.GetItemUniqueIds(clashResult.Item1).ToList();
                string firstUniqueId = uniqueIds.FirstOrDefault();
                if (firstUniqueId != null)
                {
                    ElementIdentifierType type = GuidConverter.IsValidRevitUniqueId(firstUniqueId) ? ElementIdentifierType.Revit : ElementIdentifierType.Navisworks;
                    clash.Element1 = new ElementIdentifier
                                     {
                                         UniqueId = firstUniqueId,
                                         Type = type
                                     };
                }

                // The item goes into both selections even when it yields no unique id. It then
                // still makes its model appear in the converted selection, but with no element ids
                // from this item.
                clashSelectedElements.Add(clashResult.Item1);
                groupSelectedElements.Add(clashResult.Item1);
            }

            if (clashResult.Item2 != null)
            {
                List<string> uniqueIds = ItemUniqueIdExtractor.GetItemUniqueIds(clashResult.Item2).ToList();
                string secondUniqueId = uniqueIds.FirstOrDefault();
                if (secondUniqueId != null)
                {
                    ElementIdentifierType type = GuidConverter.IsValidRevitUniqueId(secondUniqueId) ? ElementIdentifierType.Revit : ElementIdentifierType.Navisworks;
                    clash.Element2 = new ElementIdentifier
                                     {
                                         UniqueId = secondUniqueId,
                                         Type = type
                                     };
                }

                clashSelectedElements.Add(clashResult.Item2);
                groupSelectedElements.Add(clashResult.Item2);
            }

            // Item1 and Item2 may both be null, which leaves the viewpoint without a compressed
            // selection.
            if (clashSelectedElements.Any())
            {
                SelectedElementsInfo selectedElementsInfo = new SelectedElementsInfo() { SelectedElements = this.ConvertModelItemsToDocumentSelectedElements(clashSelectedElements) };
                CompressedDataContractSerializer<SelectedElementsInfo> serializer = new CompressedDataContractSerializer<SelectedElementsInfo>();
                clash.Viewpoint.CompressedSelectedElements = serializer.Serialize(selectedElementsInfo);
            }

            foreach (Comment comment in clashResult.Comments)
            {
                clash.Comments.Add(new ClashComment
                                   {
                                       UniqueId = comment.Id.ToString(),
                                       Content = comment.Body,
                                       Date = comment.CreationDate,
                                       Author = comment.Author
                                   });
            }

            // Hide and isolate features only for issues...
            if (this.IssueDetails.SaveViewState)
            {
                // Only this branch changes the progress step, once per clash while view state is
                // being saved.
                clashContext.ReportProgress.ChangeCurrentStep(Resources.Progress_CreateClashIssues_RetrievingViewStateStep);

                // View state can only be read through the Navisworks implementation of the
                // provider. Any other type, or null, stops publishing with
                // InvalidOperationException.
                NavisworksModelInformationProvider modelInformationProvider = this.JalsaBexViewModel.ModelInformationProvider as NavisworksModelInformationProvider;
                if (modelInformationProvider == null)
                {
                    throw new InvalidOperationException($"{nameof(this.JalsaBexViewModel.ModelInformationProvider)} should not be null and be of type {nameof(NavisworksModelInformationProvider)}.");
                }

                // Only view state is requested. The provider updates a ViewpointViewModel that
                // wraps the clash viewpoint, and ApplyChanges yields the viewpoint that replaces
                // it.
                ModelViewInformationRequested requestInformation = new ModelViewInformationRequested().IncludeViewState(true);
                var clashViewModel = new ViewpointViewModel(clash.Viewpoint);
                modelInformationProvider.UpdateViewpointFromActiveView(requestInformation, clashViewModel);
                clash.Viewpoint = clashViewModel.ApplyChanges();
            }

            clashGroup.Clashes.Add(clash);
        }

        /// <summary>
        /// Groups the items by the model found through their ancestors and returns one
        /// DocumentSelectedElements per model. Each entry carries the model's unique id, the
        /// interpreter's GUID, whether the whole model is included (taken from the first item's
        /// HasModel) and the unique ids of all its items. For example, Item1 and Item2 from the
        /// same model give one entry holding both items' ids; from two models they give two
        /// entries.
        /// </summary>
        private List<DocumentSelectedElements> ConvertModelItemsToDocumentSelectedElements(List<ModelItem> clashSelectedElements)
        {
            List<DocumentSelectedElements> selectedElementsByDocument = clashSelectedElements.GroupBy(TreeNavigationUtils.FindItemModelByAncestors)
                                                                                             .Select(x =>
                                                                                                     {
                                                                                                         var model = ModelInterpreterFactory.CreateFromModel(x.Key);
                                                                                                         DocumentSelectedElements documentSelectedElements = new DocumentSelectedElements(NavisworksHelpers.GetOrCreateModelUniqueId(x.Key), model.Guid);
                                                                                                         documentSelectedElements.IsEntiereModelIncluded = x.First().HasModel;
                                                                                                         documentSelectedElements.ElementsId = x.SelectMany(ItemUniqueIdExtractor.GetItemUniqueIds).ToList();
                                                                                                         return documentSelectedElements;
                                                                                                     })
                                                                                             .ToList();
            return selectedElementsByDocument;
        }

        /// <summary>
        /// Builds an IssueViewpoint whose snapshot comes from the report image. When a COM result
        /// is given, it also gets a camera taken from that result's viewpoint loaded into the
        /// anonymous view.
        /// </summary>
        private IssueViewpoint GetViewpointForClashResult(InwOclTestResult comResult, string clashImagePath, InwOpAnonView anonView)
        {
            // ModelName is the document title cut to at most 255 characters, so a 300-character
            // title keeps its first 255. With no active document or no title it stays null.
            IssueViewpoint viewpoint = new IssueViewpoint
                                       {
                                           Source = SourceType.NavisworksSelectedElements,
                                           ModelName = Application.ActiveDocument?.Title?.Substring(0, Math.Min(Application.ActiveDocument?.Title?.Length ?? 0, 255)),
                                           ViewType = Communication.ExternalServiceInterfaces.ViewType.Default, // force 3D because we won't have the clash viewpoint
                                       };

            // If there is no result, it is a group containing clashes ... we will have the viewpoint for these either way = no results
            if (comResult != null)
            {
                // 2022: Work around annoying 'MCGraphModelRenderAction::Execute - Bad Camera Info' error by basically using 'current' camera information :/
                try
                {
                    // Assigning the result's stored viewpoint can raise a COMException; the catch
                    // falls back to the viewpoint returned by GetSuitableViewPoint.
                    anonView.ViewPoint = comResult.ViewPoint; // This might cause that annoying issue that send the user back to the home location
                }
                catch (COMException)
                {
                    anonView.ViewPoint = comResult.GetSuitableViewPoint();
                }

                // Converting the anonymous view is what turns the COM result's viewpoint into a
                // .NET Viewpoint for the camera information.
                Viewpoint viewpointFromResult = ComApiBridge.ToViewpoint(anonView);
                viewpoint.CameraInformation = NavisworksHelpers.GenerateCameraInformation(Application.ActiveDocument, viewpointFromResult);
            }

            // The image must exist at the report-relative path, or Image.FromFile throws. The
            // compressed stream's bytes become the snapshot, and both the image and the stream are
            // disposed.
            using (Image image = Image.FromFile(clashImagePath))
            {
                using (MemoryStream clashImageStream = ImageCompressor.CompressImage(image))
                {
                    viewpoint.Snapshot = clashImageStream.ToArray();
                }
            }

            return viewpoint;
        }

        /// <summary>
        /// Maps each COM clash result to the .NET GUID that CreateClashResultsNetDictionaryByGuid
        /// wrote in its last comment, then deletes that comment so the result's comments are as
        /// before. Results with no comments, or whose last comment is not a GUID, are skipped. COM
        /// tests are matched to the selected tests by name, so every COM test with a matching name
        /// is scanned. On cancellation the partly filled dictionary is returned.
        /// </summary>
        private Dictionary<string, ComTestResult> CreateClashResultsComDictionaryByGuid(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
        {
            Dictionary<string, ComTestResult> clashResultsByGuid = new Dictionary<string, ComTestResult>();

            InwClashTestsColl comTestsCollection = this.clashDetectivePlugin.Tests();
            List<InwOclClashTest> comTests = comTestsCollection.OfType<InwOclClashTest>().Where(comCt => this.SelectedTests.Any(ct => ct.Name == comCt.name)).ToList();

            int testCurrentIndex = 1;
            int currentProgressPercentage = -1;
            foreach (InwOclClashTest test in comTests)
            {
                InwTestResultsColl comTestResults = test.results();
                int comTestResultsCurrentIndex = 1; // The group of clash results inside the test
                foreach (InwOclTestResult comClashTestResult in comTestResults)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return clashResultsByGuid;
                    }

                    InwCommentsColl comments = comClashTestResult.Comments();
                    if (comments.Count == 0)
                    {
                        continue;
                    }

                    // Only the last comment is examined, because the .NET pass appended the GUID
                    // comment at the end of the collection.
                    InwOpComment3 jalsaBexComment = comClashTestResult.Comments().Last();
                    string jalsaBexCommentBody = jalsaBexComment.Body;
                    if (!Guid.TryParse(jalsaBexCommentBody, out Guid jalsaBexGuid))
                    {
                        continue;
                    }

                    // Removing the comment restores the result's original comments. Dictionary.Add
                    // throws if the same GUID is found twice.
                    comClashTestResult.Comments().RemoveLast();
                    clashResultsByGuid.Add(jalsaBexGuid.ToString("B"),
                                           new ComTestResult
                                           {
                                               Result = comClashTestResult,
                                               Test = test
                                           });
                    // Progress is the share of tests reached times the share of results seen in
                    // the current test. For example, with 2 tests, the 5th of 10 results in the
                    // first test gives (1/2)*(5/10)*100 = 25, and the last result of the second
                    // test gives 100. Skipped results do not advance comTestResultsCurrentIndex.
                    int currentProgress = (int)((testCurrentIndex / (double)comTests.Count) * ((comTestResultsCurrentIndex / (double)comTestResults.Count) * 100));
                    // A report is sent only when the integer percentage changes, so repeated
                    // values are not sent.
                    if (currentProgress != currentProgressPercentage)
                    {
                        reportProgress.Report(new ReportProgress
                                              {
                                                  ProgressPercentage = currentProgress,
                                                  CurrentStep = Resources.ClashToIssuesProgressWindowPreparingIssues
                                              });
                        currentProgressPercentage = currentProgress;
                    }

                    comTestResultsCurrentIndex++;
                }

                testCurrentIndex++;
            }

            return clashResultsByGuid;
        }

        /// <summary>
        /// Parses the exported XML report into one ClashResultReportProperty per group and per
        /// result, keyed by brace GUID. Each entry holds the snapshot path, a description built
        /// from the selected report fields and, for plain results, the report comments. Within each
        /// test, groups are handled first and their children are appended to that test's result
        /// list, so top-level results and group members then go through one pass.
        /// </summary>
        private Dictionary<string, ClashResultReportProperty> CreateClashResultsFromXmlReportByGuid(string reportPath, IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Exchange));
            FileInfo reportFileInfo = new FileInfo(reportPath);
            // Snapshot hrefs in the report are relative; they are combined with the report's
            // directory to form ImagePath.
            string directoryName = reportFileInfo.DirectoryName; // img files are based on this file name, therefore, we need to capture it here

            // A deserialized object that is not an Exchange raises SerializationException.
            object systemDeserializableObject = serializer.Deserialize(File.OpenRead(reportFileInfo.FullName));
            if (!(systemDeserializableObject is Exchange batch))
            {
                throw new SerializationException();
            }

            Dictionary<Clashtest, Clashresults> clashTestResults = batch.Batchtest.Clashtests.Tests.ToDictionary(x => x, x => x.Clashresults);

            // The total counts the top-level results and groups of every test. It is the
            // denominator of the percentage reported after each added entry.
            int clashResultsCount = clashTestResults.Sum(x => x.Value.Clashresult.Count) + clashTestResults.Sum(x => x.Value.Clashgroup.Count);
            var clashResultsByGuid = new Dictionary<string, ClashResultReportProperty>();

            foreach (var clashTestResult in clashTestResults)
            {
                List<Clashresult> clashresults = new List<Clashresult>();
                clashresults.AddRange(clashTestResult.Value.Clashresult);

                // First, go through the groups since they are not inside groups, and must be added first
                foreach (Clashgroup clashGroup in clashTestResult.Value.Clashgroup)
                {
                    // The group's GUID is normalised to the brace format through new Guid, which
                    // throws FormatException on a malformed value.
                    ClashResultReportProperty newClashResultReportProperties = new ClashResultReportProperty
                                                                               {
                                                                                   ImagePath = Path.Combine(directoryName, clashGroup.Href),
                                                                                   Guid = new Guid(clashGroup.Guid).ToString("B")
                                                                               };
                    StringBuilder properties = new StringBuilder();

                    // Every description opens with the test name line. Each further line appears
                    // only when the report has the value and the field is selected.
                    properties.AppendLine($"{Resources.ClashToIssue_DescriptionLabel_ClashTest} {clashTestResult.Key.Name}");

                    if (!string.IsNullOrEmpty(clashGroup.Description) && this.IsClashPropertyFieldSelected(ClashPropertyField.Description))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Description)}: {clashGroup.Description}");
                    }

                    if (clashGroup.Clashpoint != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ClashPoint))
                    {
                        // The report units follow each coordinate; for example, X 1.5, Y 2, Z 3
                        // with units m print as "1.5m, 2m, 3m".
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.ClashPoint)}: {clashGroup.Clashpoint.Pos3f.X}{batch.Units}, {clashGroup.Clashpoint.Pos3f.Y}{batch.Units}, {clashGroup.Clashpoint.Pos3f.Z}{batch.Units} ");
                    }

                    if (clashGroup.Createddate != null && this.IsClashPropertyFieldSelected(ClashPropertyField.CreatedDate))
                    {
                        // The date is built as a DateTime of unspecified kind, which ToLocalTime
                        // treats as UTC. The printed time is therefore shifted to the machine's
                        // time zone and formatted with the invariant full date-time pattern.
                        var clashCreatedDate = new DateTime(Convert.ToInt32(clashGroup.Createddate.Date.Year),
                                                            Convert.ToInt32(clashGroup.Createddate.Date.Month),
                                                            Convert.ToInt32(clashGroup.Createddate.Date.Day),
                                                            Convert.ToInt32(clashGroup.Createddate.Date.Hour),
                                                            Convert.ToInt32(clashGroup.Createddate.Date.Minute),
                                                            Convert.ToInt32(clashGroup.Createddate.Date.Second));
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.CreatedDate)}: {clashCreatedDate.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
                    }

                    if (!string.IsNullOrEmpty(clashGroup.Status) && this.IsClashPropertyFieldSelected(ClashPropertyField.Status))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Status)}: {clashGroup.Status}");
                    }

                    if (!string.IsNullOrEmpty(clashGroup.Distance) && this.IsClashPropertyFieldSelected(ClashPropertyField.Distance))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Distance)}: {clashGroup.Distance} {batch.Units}");
                    }

                    if (!string.IsNullOrEmpty(clashGroup.Gridlocation) && this.IsClashPropertyFieldSelected(ClashPropertyField.GridLocation))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.GridLocation)}: {clashGroup.Gridlocation}");
                    }

                    if (clashGroup.Clashobjects != null)
                    {
                        // The elements heading is printed when any of the three element fields is
                        // selected; then, for each element, only its selected parts are printed.
                        if (this.IsClashPropertyFieldSelected(ClashPropertyField.ElementPath) || this.IsClashPropertyFieldSelected(ClashPropertyField.ElementLayerName) || this.IsClashPropertyFieldSelected(ClashPropertyField.ElementQuickProperties))
                        {
                            properties.AppendLine($"{Resources.ClashToIssue_DescriptionLabel_ClashElements}");
                            foreach (Clashobject clashGroupElement in clashGroup.Clashobjects.Clashobject)
                            {
                                if (!string.IsNullOrEmpty(clashGroupElement.Layer) && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementLayerName))
                                {
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementLayerName)}: {clashGroupElement.Layer}");
                                }

                                if (clashGroupElement.Pathlink != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementPath))
                                {
                                    // The path nodes are joined with "/".
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementPath)}:  {string.Join("/", clashGroupElement.Pathlink.Node)}");
                                }

                                if (clashGroupElement.Smarttags != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementQuickProperties))
                                {
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementQuickProperties)}");
                                    foreach (Smarttag quickProperty in clashGroupElement.Smarttags.Smarttag)
                                    {
                                        properties.AppendLine($"    {quickProperty.Name}: {quickProperty.Value}");
                                    }
                                }
                            }
                        }
                    }

                    newClashResultReportProperties.Properties = properties.ToString();
                    clashResultsByGuid.Add(newClashResultReportProperties.Guid, newClashResultReportProperties);

                    int progress = (int)((clashResultsByGuid.Count / (double)clashResultsCount) * 100);
                    // Group children join the list handled by the next loop, after the test's
                    // top-level results.
                    clashresults.AddRange(clashGroup.Clashresults.Clashresult);
                    reportProgress.Report(new ReportProgress
                                          {
                                              Title = Resources.ClashToIssuesProgressWindowTitle,
                                              CurrentStep = string.Format(Resources.ClashToIssuesProgressWindowGeneratingReportForIssueN, clashTestResult.Key.Name),
                                              ProgressPercentage = progress
                                          });
                }

                // second, go through the individual clashes
                foreach (Clashresult clashTestTestResult in clashresults)
                {
                    // Cancellation is checked only here, and break leaves just this test's loop.
                    // The outer loop moves on, so later tests still process their groups before
                    // breaking at their first plain result.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    ClashResultReportProperty newClashResultReportProperties = new ClashResultReportProperty
                                                                               {
                                                                                   ImagePath = Path.Combine(directoryName, clashTestTestResult.Href),
                                                                                   Guid = new Guid(clashTestTestResult.Guid).ToString("B")
                                                                               };
                    StringBuilder properties = new StringBuilder();

                    properties.AppendLine($"{Resources.ClashToIssue_DescriptionLabel_ClashTest} {clashTestResult.Key.Name}");

                    if (!string.IsNullOrEmpty(clashTestTestResult.Description) && this.IsClashPropertyFieldSelected(ClashPropertyField.Description))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Description)}: {clashTestTestResult.Description}");
                    }

                    if (clashTestTestResult.Clashpoint != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ClashPoint))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.ClashPoint)}: {clashTestTestResult.Clashpoint.Pos3f.X}{batch.Units}, {clashTestTestResult.Clashpoint.Pos3f.Y}{batch.Units}, {clashTestTestResult.Clashpoint.Pos3f.Z}{batch.Units} ");
                    }

                    if (clashTestTestResult.Createddate != null && this.IsClashPropertyFieldSelected(ClashPropertyField.CreatedDate))
                    {
                        var clashCreatedDate = new DateTime(Convert.ToInt32(clashTestTestResult.Createddate.Date.Year),
                                                            Convert.ToInt32(clashTestTestResult.Createddate.Date.Month),
                                                            Convert.ToInt32(clashTestTestResult.Createddate.Date.Day),
                                                            Convert.ToInt32(clashTestTestResult.Createddate.Date.Hour),
                                                            Convert.ToInt32(clashTestTestResult.Createddate.Date.Minute),
                                                            Convert.ToInt32(clashTestTestResult.Createddate.Date.Second));
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.CreatedDate)}: {clashCreatedDate.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
                    }

                    // Assigned-to, approval date and approved-by are read only for plain results,
                    // not for groups.
                    if (!string.IsNullOrEmpty(clashTestTestResult.Assignedto) && this.IsClashPropertyFieldSelected(ClashPropertyField.AssignedTo))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.AssignedTo)}: {clashTestTestResult.Assignedto}");
                    }

                    if (clashTestTestResult.Approveddate != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ApprovalDate))
                    {
                        var clashApproveDate = new DateTime(Convert.ToInt32(clashTestTestResult.Approveddate.Date.Year),
                                                            Convert.ToInt32(clashTestTestResult.Approveddate.Date.Month),
                                                            Convert.ToInt32(clashTestTestResult.Approveddate.Date.Day),
                                                            Convert.ToInt32(clashTestTestResult.Approveddate.Date.Hour),
                                                            Convert.ToInt32(clashTestTestResult.Approveddate.Date.Minute),
                                                            Convert.ToInt32(clashTestTestResult.Approveddate.Date.Second));
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.ApprovalDate)}: {clashApproveDate.ToLocalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat.FullDateTimePattern)}");
                    }

                    if (!string.IsNullOrEmpty(clashTestTestResult.Approvedby) && this.IsClashPropertyFieldSelected(ClashPropertyField.ApprovedBy))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.ApprovedBy)}: {clashTestTestResult.Approvedby}");
                    }

                    if (!string.IsNullOrEmpty(clashTestTestResult.Status) && this.IsClashPropertyFieldSelected(ClashPropertyField.Status))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Status)}: {clashTestTestResult.Status}");
                    }

                    if (!string.IsNullOrEmpty(clashTestTestResult.Distance) && this.IsClashPropertyFieldSelected(ClashPropertyField.Distance))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.Distance)}: {clashTestTestResult.Distance} {batch.Units}");
                    }

                    if (!string.IsNullOrEmpty(clashTestTestResult.Gridlocation) && this.IsClashPropertyFieldSelected(ClashPropertyField.GridLocation))
                    {
                        properties.AppendLine($"{this.GetReportPropertyLabel(ClashPropertyField.GridLocation)}: {clashTestTestResult.Gridlocation}");
                    }

                    // Report comments are kept as structured entries rather than text. Each Id
                    // goes through Convert.ToInt32, and the date is built like the other dates but
                    // is not converted to local time.
                    if (clashTestTestResult.Comments != null)
                    {
                        foreach (Xml2CSharp.Comment comment in clashTestTestResult.Comments.Comment)
                        {
                            var commentDate = new DateTime(Convert.ToInt32(comment.Createddate.Date.Year),
                                                           Convert.ToInt32(comment.Createddate.Date.Month),
                                                           Convert.ToInt32(comment.Createddate.Date.Day),
                                                           Convert.ToInt32(comment.Createddate.Date.Hour),
                                                           Convert.ToInt32(comment.Createddate.Date.Minute),
                                                           Convert.ToInt32(comment.Createddate.Date.Second));
                            newClashResultReportProperties.Comments.Add(new ClashCommentReportModel
                                                                        {
                                                                            Id = Convert.ToInt32(comment.Id),
                                                                            Comment = comment.Body,
                                                                            Date = commentDate
                                                                        });
                        }
                    }

                    if (clashTestTestResult.Clashobjects != null)
                    {
                        if (this.IsClashPropertyFieldSelected(ClashPropertyField.ElementPath) || this.IsClashPropertyFieldSelected(ClashPropertyField.ElementLayerName) || this.IsClashPropertyFieldSelected(ClashPropertyField.ElementQuickProperties))
                        {
                            properties.AppendLine($"{Resources.ClashToIssue_DescriptionLabel_ClashElements}");
                            foreach (Clashobject clashElement in clashTestTestResult.Clashobjects.Clashobject)
                            {
                                if (!string.IsNullOrEmpty(clashElement.Layer) && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementLayerName))
                                {
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementLayerName)}: {clashElement.Layer}");
                                }

                                if (clashElement.Pathlink != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementPath))
                                {
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementPath)}:  {string.Join("/", clashElement.Pathlink.Node)}");
                                }

                                if (clashElement.Smarttags != null && this.IsClashPropertyFieldSelected(ClashPropertyField.ElementQuickProperties))
                                {
                                    properties.AppendLine($"  {this.GetReportPropertyLabel(ClashPropertyField.ElementQuickProperties)}");
                                    foreach (Smarttag quickProperty in clashElement.Smarttags.Smarttag)
                                    {
                                        properties.AppendLine($"    {quickProperty.Name}: {quickProperty.Value}");
                                    }
                                }
                            }
                        }
                    }

                    newClashResultReportProperties.Properties = properties.ToString();
                    clashResultsByGuid.Add(newClashResultReportProperties.Guid, newClashResultReportProperties);

                    int progress = (int)((clashResultsByGuid.Count / (double)clashResultsCount) * 100);
                    reportProgress.Report(new ReportProgress
                                          {
                                              Title = Resources.ClashToIssuesProgressWindowTitle,
                                              CurrentStep = string.Format(Resources.ClashToIssuesProgressWindowGeneratingReportForIssueN, clashTestResult.Key.Name),
                                              ProgressPercentage = progress
                                          });
                }
            }

            return clashResultsByGuid;
        }

        /// <summary>
        /// Returns the display name of the field's model, or an empty string when the field is
        /// hidden or not offered. In that case IsClashPropertyFieldSelected is also false, so the
        /// empty label is never printed.
        /// </summary>
        private string GetReportPropertyLabel(ClashPropertyField propertyField)
        {
            ClashPropertyModel clashPropertyModel = this.ClashPropertiesToExport.FirstOrDefault(x => x.Field == propertyField);
            if (clashPropertyModel != null)
            {
                return clashPropertyModel.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// A field counts as selected only if it is in ClashPropertiesToExport and ticked; hidden
        /// fields are never in that list.
        /// </summary>
        private bool IsClashPropertyFieldSelected(ClashPropertyField propertyField)
        {
            ClashPropertyModel clashPropertyModel = this.ClashPropertiesToExport.FirstOrDefault(x => x.Field == propertyField);
            return clashPropertyModel != null && clashPropertyModel.Selected;
        }

        /// <summary>
        /// Collects the .NET clash results of the selected tests whose status is selected, keyed by
        /// brace GUID together with their test. It also appends to each plain result a comment
        /// holding its own GUID so that the COM pass can match it; groups are stored without a new
        /// comment.
        /// </summary>
        private Dictionary<string, ClashResultModel> CreateClashResultsNetDictionaryByGuid(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
        {
            DocumentClash documentClash = (DocumentClash)this.navisworksDocument.Clash;

            var clashResultWithTestByGuid = new Dictionary<string, ClashResultModel>();
            reportProgress.Report(new ReportProgress
                                  {
                                      Title = Resources.ClashToIssuesProgressWindowTitle,
                                      CurrentStep = Resources.ClashToIssuesProgressWindowAnalyzingClashReport
                                  });

            var statusesToInclude = new HashSet<ClashResultStatus>(this.ClashStatusToExport.Where(cs => cs.Selected).Select(cs => cs.Status));
            for (int testIndex = 0; testIndex < this.SelectedTests.Count; testIndex++)
            {
                ClashTest clashTest = this.SelectedTests[testIndex].ClashTest;
                // The flattened list holds each kept group directly followed by its children.
                // Group children are not status-filtered there, so the check below filters them.
                var results = GetClashResultsForTest(clashTest, statusesToInclude);
                for (var resultIndex = 0; resultIndex < results.Count; resultIndex++)
                {
                    var result = results[resultIndex];
                    if (statusesToInclude.Contains(result.Status))
                    {
                        // Group comments are left untouched, so a group has no GUID comment and
                        // ProcessClashGroup looks it up in the COM dictionary with TryGetValue.
                        if (!(result is ClashResultGroup)) // Navisworks issue, but group must not have the comments rewritten
                        {
                            // Now modify the comment to have the guid, and update the result and report...
                            var newComment = new CommentCollection(result.Comments);
                            // The new collection copies the existing comments and adds the brace
                            // GUID as a New comment at the end. TestsEditResultComments then
                            // writes it to the document, inside the transaction opened by
                            // PublishIssues.
                            newComment.Add(new Comment(((SavedItem)result).Guid.ToString("B"), CommentStatus.New));
                            CommentCollection commentCollection = newComment;
                            documentClash.TestsData.TestsEditResultComments(result, commentCollection);
                        }

                        // Dictionary.Add throws if a GUID occurs twice.
                        clashResultWithTestByGuid.Add(((SavedItem)result).Guid.ToString("B"),
                                                      new ClashResultModel
                                                      {
                                                          ClashResult = result,
                                                          ClashTest = clashTest
                                                      });
                        // The percentage is the result's index divided by the number of direct
                        // children of the test.
                        reportProgress.Report(new ReportProgress
                                              {
                                                  Title = Resources.ClashToIssuesProgressWindowTitle,
                                                  CurrentStep = string.Format(Resources.ClashToIssuesProgressWindowAnalyzingIssueN, result.DisplayName),
                                                  ProgressPercentage = (int)((resultIndex / (double)clashTest.Children.Count) * 100)
                                              });
                    }
                }
            }

            return clashResultWithTestByGuid;
        }

        /// <summary>
        /// Flattens a test or group into a list in which each group is followed by its children,
        /// recursively. The status filter applies only to the direct children of container, because
        /// the recursive call passes none, and a group is kept only if it yields at least one child
        /// result. For example, with filter {New, Active} and test children A (New), G (Active)
        /// holding B (Resolved) and C (New), and H (Resolved), the result is [A, G, B, C].
        /// </summary>
        public static List<IClashResult> GetClashResultsForTest(GroupItem container, HashSet<ClashResultStatus> statusFilter = null)
        {
            var results = new List<IClashResult>();
            var relevantChildren = container.Children.OfType<IClashResult>();
            if (statusFilter != null)
            {
                relevantChildren = relevantChildren.Where(cr => statusFilter.Contains(cr.Status));
            }

            foreach (IClashResult selectedResult in relevantChildren)
            {
                if (selectedResult is ClashResult result)
                {
                    results.Add(result);
                }
                else if (selectedResult is ClashResultGroup resultGroup)
                {
                    // A group with no plain or nested results is dropped entirely.
                    List<IClashResult> groupResults = GetClashResultsForTest(resultGroup);
                    if (groupResults.Any())
                    {
                        results.Add(resultGroup);
                        results.AddRange(groupResults);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Exports the selected results as an XML clash report and returns the file name captured
        /// by the GUI proxy. It makes the XML formatter current, turns filtering off, and sets
        /// group mode 2 and the combined report driver; group mode, filter mode and driver are
        /// restored in the finally block. Navisworks progress events are forwarded to
        /// reportProgress, and cancellation is passed both ways between those events and
        /// PublishCancelTokenSource.
        /// </summary>
        private string ExportReport(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
        {
            // Set XML exporter format
            bool hasXmlExporter = false;
            // Looks for the formatter named "xml", ignoring case, and makes it current.
            for (int i = 0; i < LcClClashReport.NumReportFormatters(); ++i)
            {
                LcClClashReport.GetReportFormatterName(i, out string exportName);
                LcClClashReport.GetCurrentFilterMode();
                if (exportName.Equals("xml", StringComparison.InvariantCultureIgnoreCase))
                {
                    LcClClashReport.SetCurrentReportFormatter(i);
                    hasXmlExporter = true;
                    break;
                }
            }

            // Without an XML formatter the report could not be parsed later, so publishing stops
            // with NotSupportedException.
            if (!hasXmlExporter)
            {
                // should never happen...
                throw new NotSupportedException("Export to XML is required and was not found...");
            }

            // Set combined reports
            bool currentFilterMode = LcClClashReport.GetCurrentFilterMode();
            LcClClashReport.SetCurrentFilterMode(false);

            int currentReportGroupMode = LcClClashReport.GetCurrentGroupMode();
            LcClClashReport.SetCurrentGroupMode(2);

            // Saved only so it can be put back after writing.
            int currentReportDriver = LcClClashReport.GetCurrentReportDriver();

            // Set all combined drivers
            var reportDriverWithIndices = new Dictionary<string, int>();
            for (int driverIndex = 0; driverIndex < LcClClashReport.NumReportDrivers(); driverIndex++)
            {
                LcClClashReport.GetReportDriverInternalName(driverIndex, out string internalName);
                reportDriverWithIndices.Add(internalName, driverIndex);
            }

            // The driver is looked up by internal name. The indexer throws KeyNotFoundException if
            // Navisworks offers no driver with that name, which happens before any handler is
            // attached.
            LcClClashReport.SetCurrentReportDriver(reportDriverWithIndices["Clash_ReportDriver_AllCombined"]);

            reportProgress.Report(new ReportProgress
                                  {
                                      Title = Resources.ClashToIssuesProgressWindowTitle,
                                      CurrentStep = Resources.ClashToIssuesProgressWindowGeneratingReport
                                  });
            var proxy = new PriraTixClashGuiProxy();

            // The first event is set once overall progress reaches 1; the second is set when
            // Navisworks ends the progress.
            ManualResetEvent updatingManualResetEvent = new ManualResetEvent(false);
            var complettionManualResetEvent = new ManualResetEvent(false);

            EventHandler<ProgressUpdatingEventArgs> onUpdating = (sender, args) =>
                                                                 {
                                                                     // Math.Floor of the fraction is 1 only when the
                                                                     // fraction is at least 1: for example, 0.99 floors
                                                                     // to 0 and 1.0 to 1.
                                                                     if ((int)Math.Floor(args.OverallFractionDone) == 1)
                                                                     {
                                                                         updatingManualResetEvent.Set();
                                                                     }

                                                                     // A cancel in the Navisworks progress cancels the
                                                                     // publish token, which InitializeClashToIssueContext
                                                                     // checks after the export.
                                                                     if (args.Progress.IsCanceled == true)
                                                                     {
                                                                         this.PublishCancelTokenSource.Cancel();
                                                                         return;
                                                                     }

                                                                     // In the other direction, a cancel of the publish
                                                                     // token is passed to Navisworks through
                                                                     // args.Canceled.
                                                                     if (cancellationToken.IsCancellationRequested)
                                                                     {
                                                                         args.Canceled = true;
                                                                         return;
                                                                     }

                                                                     // Otherwise the Navisworks fraction is reported as a
                                                                     // percentage, so 0.42 becomes 42.
                                                                     reportProgress.Report(new ReportProgress
                                                                                           {
                                                                                               Title = Resources.ClashToIssuesProgressWindowTitle,
                                                                                               CurrentStep = Resources.ClashToIssuesProgressWindowGeneratingReport,
                                                                                               ProgressPercentage = (int)(args.OverallFractionDone * 100)
                                                                                           });
                                                                 };
            Application.ProgressUpdating += onUpdating;

            // When progress ends, the export counts as complete only if full progress is seen
            // within one second; otherwise the publish is cancelled. The completion event is set
            // either way.
            EventHandler<ProgressEndedEventArgs> onCompletion = (sender, args) =>
                                                                {
                                                                    if (!updatingManualResetEvent.WaitOne(1000))
                                                                    {
                                                                        this.PublishCancelTokenSource.Cancel();
                                                                    }

                                                                    complettionManualResetEvent.Set();
                                                                };
            Application.ProgressEnded += onCompletion;

            try
            {
                // WriteReport gets the current main document state, the proxy, the selector of
                // selected results and an empty string. A false return raises
                // ApplicationException, and the finally still restores the settings and detaches
                // the handlers.
                if (!LcClClashReport.WriteReport(Application.MainDocument.State, proxy, this.GetResultSelector(), string.Empty))
                {
                    throw new ApplicationException();
                }

                // Waits at most five seconds for the end-of-progress event. The timeout result is
                // ignored, and the proxy's file name is returned either way.
                complettionManualResetEvent.WaitOne(5000);
            }
            finally
            {
                // Restoring the previous report settings and unsubscribing in a finally leaves the
                // user's report settings as they were, even when writing throws.
                LcClClashReport.SetCurrentGroupMode(currentReportGroupMode);
                LcClClashReport.SetCurrentFilterMode(currentFilterMode);
                LcClClashReport.SetCurrentReportDriver(currentReportDriver);
                Application.ProgressUpdating -= onUpdating;
                Application.ProgressEnded -= onCompletion;
            }

            string filename = proxy.FileName;
            return filename;
        }

        /// <summary>
        /// Expected issue count used as the progress total: for each selected test, the counts of
        /// each selected status are summed. For example, with New and Active selected, test 1
        /// having 3 New and 2 Active and test 2 having 1 New and 0 Active, the result is 6. The
        /// status flag index is cast to ClashResultStatus, and any value outside the five handled
        /// statuses throws ArgumentOutOfRangeException.
        /// </summary>
        protected override int GetIssuesToCreateCount()
        {
            int count = 0;

            foreach (var test in this.SelectedTests)
            {
                foreach (var status in this.ClashStatusToExport.Where(s => s.Selected))
                {
                    switch ((ClashResultStatus)status.StatusFlagIndex)
                    {
                        case ClashResultStatus.New:
                            count += test.NewIssues;
                            break;
                        case ClashResultStatus.Active:
                            count += test.ActiveIssues;
                            break;
                        case ClashResultStatus.Reviewed:
                            count += test.ReviewedIssues;
                            break;
                        case ClashResultStatus.Approved:
                            count += test.ApprovedIssues;
                            break;
                        case ClashResultStatus.Resolved:
                            count += test.ResolvedIssues;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Runs issue creation inside one Navisworks transaction. Because GetIssuesToPublish is
        /// lazy, the report export, comment edits and viewpoint work all happen while CreateIssues
        /// enumerates it, before Commit. If CreateIssues throws, the transaction is disposed
        /// without reaching Commit.
        /// </summary>
        protected override List<IssueOperationResult> PublishIssues()
        {
            using (var transaction = new Transaction(Application.MainDocument, "BIM Track Clashes to issues"))
            {
                IEnumerable<Issue> issuesToPublish = this.GetIssuesToPublish(this.ProgressViewModel.ReportProgress);
                // IssuesToCreateCount comes from the base class and is passed to CreateIssues as
                // the expected total.
                int issuesToCreateCount = this.IssuesToCreateCount;

                var result = this.model.CreateIssues(this.ProjectId, issuesToPublish, issuesToCreateCount, this.PublishCancelTokenSource.Token, this.ProgressViewModel.ReportProgress);
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Puts each status flag's enabled state back to the value captured at construction,
        /// touching only flags that have changed. If the document had no clash tests at
        /// construction, nothing was captured and this does nothing.
        /// </summary>
        public void CleanupState()
        {
            foreach (KeyValuePair<LcClStatusFlag, bool> originalStatusEnabledState in this.originalStatusesEnabledState)
            {
                if (originalStatusEnabledState.Key.GetEnabled() != originalStatusEnabledState.Value)
                {
                    originalStatusEnabledState.Key.SetEnabled(originalStatusEnabledState.Value);
                }
            }
        }
    }
}
