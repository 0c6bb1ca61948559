/*
 * Lets the user turn Navisworks Clash Detective results into issues and send them to the server in
 * one of two ways. The constructor fills the property and status choice lists from the clash
 * report and then restores saved choices over them. When the user publishes, the code counts the
 * issues to create and saves the current choices. The clash results are then turned lazily into
 * issue payloads. With the "ClashToIssueWorker" flag on, the payloads are packed into temp zip
 * files and uploaded; otherwise each issue is posted one at a time inside a document transaction.
 * A count of oversized groups is stored during counting and read again by the summary dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Interop.ComApi;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Services;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;
using Ookii.Dialogs.Wpf;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ClashToIssueViewModel : IssueInformationViewModel
    {
        /// <summary>
        /// Threshold for asking the user to confirm before publishing. It is compared with the
        /// estimated issue count in OnPublishAsync, and only when the worker feature flag is on.
        /// </summary>
        private const int NUMBER_OF_CLASHES_BEFORE_WARNING_OF_ZIP_SIZE = 5000;
        private readonly IFeatureFlagsCache featureFlagsCache;
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly IDialogService dialogService;
        private readonly IJalsaBexApiClient jalsaBexApiClient;
        private readonly IApiContextFactory apiContextFactory;
        private readonly ClashSettingsStore clashSettingsStore;
        private readonly Version version;
        private readonly InwOpClashElement clashDetectivePlugin;
        /// <summary>
        /// Enabled state of each clash status flag as it was when the window opened.
        /// InitializeClashStatusesToExport fills it and CleanupState uses it to put the flags back.
        /// </summary>
        private readonly Dictionary<LcClStatusFlag, bool> originalStatusesEnabledState = new Dictionary<LcClStatusFlag, bool>();

        private ClashTestsSelectorViewModel clashTestsSelector;
        private ObservableCollection<ClashPropertyModel> selectedClashPropertiesToExport;
        private bool mustUpdateJalsaBexStatus;
        private bool updateIssueToDefaultProjectStatus;
        private bool skipIssueCreationForClosedClashes;
        /// <summary>
        /// Number of oversized clash groups that hold at least one clash in a selected status.
        /// GetIssuesToCreateCount writes it, and PublishIssues reads it to report excluded groups,
        /// so the count must run before the summary is built.
        /// </summary>
        private int numberOfGroupsSkipped;

        public ClashToIssueViewModel(
            JalsaBexViewModel jalsaBexViewModel,
            ICurrentProjectAndHubContextProvider projectContextProvider,
            IFeatureFlagsCache featureFlagsCache,
            ICurrentUserProvider currentUserProvider,
            IDialogService dialogService,
            IJalsaBexApiClient jalsaBexApiClient,
            IApiContextFactory apiContextFactory,
            ClashSettingsStore clashSettingsStore) : base(jalsaBexApiClient, apiContextFactory, jalsaBexViewModel, IssueEditMode.Create)
        {
            this.featureFlagsCache = featureFlagsCache;
            this.currentUserProvider = currentUserProvider;
            this.dialogService = dialogService;
            this.jalsaBexApiClient = jalsaBexApiClient;
            this.apiContextFactory = apiContextFactory;
            this.clashSettingsStore = clashSettingsStore;
            version = GetAddinsCommonVersion();

            Source = IssueCreationSource.Web;
            CanUserCloseIssues = projectContextProvider.SelectedProjectDetails.CanUserCloseIssues;
            // The setter refuses true when the user cannot close issues, so CanUserCloseIssues has
            // to be assigned first.
            MustUpdateJalsaBexStatus = CanUserCloseIssues;
            SkipIssueCreationForClosedClashes = true;
            this.selectedClashPropertiesToExport = new ObservableCollection<ClashPropertyModel>();
            clashTestsSelector = IocContainer.Instance.Resolve<ClashTestsSelectorViewModel>();
            // Loading the tests here lets PopulateClashWarning and the publish command read
            // NavisworksClashTests and SelectedTests straight away.
            clashTestsSelector.RefreshClashTests(this.PublishGroupViewpointAndFirstClash);
            PopulateClashWarning();

            OnWindowActivatedCommand = new RelayCommand(OnWindowActivated);
            // Publishing needs at least one selected test, at least one selected status and valid
            // issue details. If the constructor returns early, ClashStatusToExport stays empty and
            // the command can never run.
            PublishCommand = new RelayCommand(async () => await OnPublishAsync(), o => SelectedTests.Any()
                                                     && ClashStatusToExport.Any(s => s.Selected)
                                                     && IsValid);

            // Without the Clash Detective COM plugin the property and status lists stay empty, and
            // saved settings are not restored.
            if (!ComApiBridge.State.Plugins().OfType<InwOpClashElement>().Any())
            {
                return;
            }

            clashDetectivePlugin = ComApiBridge.State
                .Plugins()
                .OfType<InwOpClashElement>()
                .First();

            // These calls must run in this order. Restoring looks up saved fields in
            // ClashPropertiesToExport and ClashStatusToExport and sets the checkbox created just
            // before it, so all three must exist first.
            InitializeClashPropertiesToExport();
            InitializeClashStatusesToExport();
            InitializeIssueDetailUseGroupAsCheckbox();
            RestoreSavedClashProperties();
        }

        #region Properties
        public ICommand OnWindowActivatedCommand { get; set; }

        /// <summary>
        /// Reads the user's add-in setting on every access rather than caching it. The count, the
        /// persisted settings and the summaries therefore all follow the current choice for
        /// oversized groups.
        /// </summary>
        private bool PublishGroupViewpointAndFirstClash =>
            this.currentUserProvider.CurrentUser.UserAddinSettings.ClashOversizeGroupsPublishOption == ClashOversizeGroupsPublishOption.PublishGroupViewpointAndFirstClash;
        public ClashWarningViewModel ClashWarningViewModel { get; } = new ClashWarningViewModel();
        public ClashToIssueNewFeatureBannerViewModel ClashToIssueNewFeatureBannerViewModel {get;} = new ClashToIssueNewFeatureBannerViewModel();

        public bool MustUpdateJalsaBexStatus
        {
            get => mustUpdateJalsaBexStatus;
            set
            {
                // A request to turn this on is ignored without raising a change notification when
                // the user cannot close issues. Turning it off is always accepted.
                if (value && !CanUserCloseIssues)
                {
                    return;
                }

                mustUpdateJalsaBexStatus = value;
                OnPropertyChanged();
            }
        }

        public bool UpdateIssueToDefaultProjectStatus
        {
            get => updateIssueToDefaultProjectStatus;
            set
            {
                updateIssueToDefaultProjectStatus = value;
                OnPropertyChanged();
            }
        }

        public bool CanUserCloseIssues { get; }
        public bool DoNotCreateNewIssuesForApprovedAndResolvedClashes { get; set; }

        public bool SkipIssueCreationForClosedClashes
        {
            get => skipIssueCreationForClosedClashes;
            set
            {
                skipIssueCreationForClosedClashes = value;
                OnPropertyChanged();
            }
        }

        public int NumberOfClashOperationsSuccessfullySent { get; private set; }

        public override string WindowTitle => Resources.ClashToIssue_WindowTitle;

        private void PopulateClashWarning()
        {
            // The window-level warning icon is shown if any single clash test shows its own
            // oversize warning.
            ClashWarningViewModel.IsWarningImageVisible = NavisworksClashTests.Any(x => x.ClashWarningViewModel.IsWarningImageVisible);
            ClashWarningViewModel.WarningImageTooltip = Resources.ClashTestHeader_OversizeClashGroups;

            // Whether the new-feature banner starts collapsed comes from the user's local
            // Settings.
            ClashToIssueNewFeatureBannerViewModel.NewFeatureBannerCollapsed =
                Settings.Default.ClashToIssueAlwaysCollapseNewFeatureBanner;
        }

        public ClashTestsSelectorViewModel ClashTestSelector
        {
            get => clashTestsSelector;
            set 
            { 
                clashTestsSelector = value; 
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ClashPropertyModel> SelectedClashPropertiesToExport
        {
            get => selectedClashPropertiesToExport;
            set 
            { 
                selectedClashPropertiesToExport = value; 
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ClashTestModel> NavisworksClashTests => ClashTestSelector.NavisworksClashTests;

        public ObservableCollection<ClashTestModel> SelectedTests => ClashTestSelector.SelectedTests;

        public ObservableCollection<ClashPropertyModel> ClashPropertiesToExport { get; } = new ObservableCollection<ClashPropertyModel>();
        public ObservableCollection<ClashStatusModel> ClashStatusToExport { get; } = new ObservableCollection<ClashStatusModel>();
        #endregion

        protected override void Initialize()
        {
            // Shows an information dialog each time the window opens until the user ticks its
            // verification box. Ticking it clears and saves the setting, so the dialog does not
            // come back.
            if (Settings.Default.ShowClashWindowWarning)
            {
                var taskDialog = new TaskDialog
                {
                    MainIcon = TaskDialogIcon.Information,
                    EnableHyperlinks = true,
                    WindowTitle = Resources.ClashImprovedWindow_Title,
                    MainInstruction = Resources.ClashImprovedWindow_MainInstruction,
                    Content = Resources.ClashImprovedWindow_Content,
                    Footer = string.Format(Resources.ClashImprovedWindow_Footer_Format,
                        Resources.ClashImprovedWindow_FooterUrl),
                    VerificationText = Resources.ClashImprovedWindow_VerificationText
                };

                var closeButton = new TaskDialogButton(ButtonType.Ok);
                taskDialog.ButtonStyle = TaskDialogButtonStyle.Standard;
                taskDialog.Buttons.Add(closeButton);
                // Links in the footer are opened through Process.Start with the clicked href.
                taskDialog.HyperlinkClicked += (sender, hyperlinkArgs) => { Process.Start(hyperlinkArgs.Href); };

                taskDialog.ShowDialog(OwnerView);

                if (taskDialog.IsVerificationChecked)
                {
                    Settings.Default.ShowClashWindowWarning = false;
                    Settings.Default.Save();
                }
            }
        }

        #region Persisting settings
        /// <summary>
        /// Reapplies saved choices on top of the lists built in the constructor. Saved properties
        /// or statuses that are no longer in those lists are skipped without error.
        /// </summary>
        private void RestoreSavedClashProperties()
        {
            var clashPropertiesToRestore = clashSettingsStore.GetClashSettings();
            // The saved flag only counts when the user may close issues. This is the same rule the
            // setter applies.
            MustUpdateJalsaBexStatus = CanUserCloseIssues && clashPropertiesToRestore.ClashSettings.MustUpdateJalsaBexStatus;
            SkipIssueCreationForClosedClashes = clashPropertiesToRestore.ClashSettings.SkipIssueCreationForClosedClashes;
            UpdateIssueToDefaultProjectStatus = clashPropertiesToRestore.ClashSettings.UpdateIssueToDefaultProjectStatus;
            IssueDetails.UseGroupAsCheckbox.IsChecked = clashPropertiesToRestore.ClashSettings.UseClashTestNameAsGroup;

            // Saved property choices hold only differences from the configured defaults. Here the
            // defaults that were not overridden are added back to the saved extras. For example,
            // with defaults {1,2}, extras {5} and overrides {1}, the result is {5,2}.
            clashPropertiesToRestore.PropertiesToExport.AddRange(GetClashPropertiesSelectedByDefaultToRestore(clashPropertiesToRestore));
            foreach (var propertyField in clashPropertiesToRestore.PropertiesToExport)
            {
                var propertyToRestore = ClashPropertiesToExport.FirstOrDefault(cp => cp.Field == propertyField);
                if (propertyToRestore != null)
                {
                    SelectedClashPropertiesToExport.Add(propertyToRestore);
                }
            }

            foreach (var status in clashPropertiesToRestore.StatusesToExport)
            {
                var statusToRestore = ClashStatusToExport.FirstOrDefault(cs => cs.Status == status);
                // A saved status is reselected only if its Navisworks status flag is currently
                // enabled.
                if (statusToRestore != null && statusToRestore.StatusFlag.GetEnabled())
                {
                    statusToRestore.Selected = true;
                }
            }
        }

        /// <summary>
        /// Returns the configured default fields minus those the user deselected last time. A null
        /// override list keeps all defaults.
        /// </summary>
        private static IEnumerable<ClashPropertyField> GetClashPropertiesSelectedByDefaultToRestore(PersistedClashProperties clashPropertiesToRestore)
        {
            var defaultClashProperties = GetClashPropertiesSelectedByDefaultFields();

            if (clashPropertiesToRestore.DefaultPropertiesToOverride != null)
            {
                defaultClashProperties.RemoveAll(s => clashPropertiesToRestore.DefaultPropertiesToOverride.Contains(s));
            }

            return defaultClashProperties;
        }

        /// <summary>
        /// Saves the property selection as a difference from the defaults. If the defaults {1,2}
        /// and the selection {2,5} are given, PropertiesToExport is {5} and
        /// DefaultPropertiesToOverride is {1}, which RestoreSavedClashProperties turns back into
        /// {5,2}.
        /// </summary>
        private void PersistClashSettings()
        {
            var selectedProperties = GetSelectedClashPropertiesWithoutSelectedDefault();
            var unselectedDefaultProperties = GetUnselectedDefaultClashProperties();

            var clashPropertiesToPersist = new PersistedClashProperties
            {
                ClashSettings = new ClashToIssueSettingsDto
                {
                    MustUpdateJalsaBexStatus = MustUpdateJalsaBexStatus,
                    SkipIssueCreationForClosedClashes = SkipIssueCreationForClosedClashes,
                    UpdateIssueToDefaultProjectStatus = UpdateIssueToDefaultProjectStatus,
                    UseClashTestNameAsGroup = IssueDetails.UseGroupAsCheckbox.IsChecked,
                    IsSaveViewState = SaveViewState,
                    ClashesToIssuesGroupThreshold = this.currentUserProvider.CurrentUser.UserAddinSettings.ClashesToIssuesGroupThreshold,
                    PublishGroupViewpointAndFirstClash = this.PublishGroupViewpointAndFirstClash
                },
                PropertiesToExport = selectedProperties,
                StatusesToExport = ClashStatusToExport.Where(s => s.Selected).Select(s => s.Status).ToList(),
                DefaultPropertiesToOverride = unselectedDefaultProperties
            };

            clashSettingsStore.SaveClashSettings(clashPropertiesToPersist);
        }

        private List<ClashPropertyField> GetSelectedClashPropertiesWithoutSelectedDefault()
        {
            var selectedPropertyFields = GetSelectedClashPropertiesToExportFields();
            var defaultSelectedFields = GetClashPropertiesSelectedByDefaultFields();
            // Selected fields that are not defaults, which are the extras the user added.
            return selectedPropertyFields.Except(defaultSelectedFields).ToList();
        }

        private List<ClashPropertyField> GetUnselectedDefaultClashProperties()
        {
            var defaultSelectedFields = GetClashPropertiesSelectedByDefaultFields();
            var selectedPropertyFields = GetSelectedClashPropertiesToExportFields();
            // Default fields the user has deselected. On restore they are removed from the
            // defaults.
            return defaultSelectedFields.Except(selectedPropertyFields).ToList();
        }

        private IEnumerable<ClashPropertyField> GetSelectedClashPropertiesToExportFields()
        {
            return SelectedClashPropertiesToExport.Select(p => p.Field).ToList();
        }

        private static List<ClashPropertyField> GetClashPropertiesSelectedByDefaultFields()
        {
            // The configured IDs are cast directly to ClashPropertyField values, so the config
            // holds enum numbers.
            return GetIdsFromConfiguration("clashPropertiesSelectedByDefault").Cast<ClashPropertyField>().ToList();
        }

        #endregion Persisting settings

        #region Methods that launch the sending of Issues to the server
        private async Task OnPublishAsync()
        {
            // The count is taken before anything is sent. It sets numberOfGroupsSkipped and gives
            // the number shown in the warning.
            JalsaBexViewModel.IsLoading = true;

            var issuesToCreateCount = GetIssuesToCreateCount();
            var isClashToIssueWorkerFeatureFlagEnabled = this.featureFlagsCache.IsFeatureEnabled("ClashToIssueWorker");
            if (isClashToIssueWorkerFeatureFlagEnabled && issuesToCreateCount >= NUMBER_OF_CLASHES_BEFORE_WARNING_OF_ZIP_SIZE)
            {
                var showMessageEventArgs = new ShowMessageEventArgs(string.Format(Resources.ClashToIssue_AlotOfClashes_ProceedWarning, issuesToCreateCount), Resources.ClashToIssue_AlotOfClashes_ProceedWarning_Title, MessageType.Warning, MessageButton.YesNo, 200);
                this.dialogService.ShowModalMessage(showMessageEventArgs);

                // Answering No resets the busy and loading flags and returns before any settings
                // are saved or data is sent.
                if (showMessageEventArgs.Result == MessageResult.No)
                {
                    IsBusy = false;
                    JalsaBexViewModel.IsLoading = false;
                    return;
                }
            }

            try
            {
                // Settings are saved before publishing starts, so the user's choices are kept even
                // if publishing later fails.
                PersistClashSettings();
                // The negated worker flag is passed to the base PublishAsync. The path actually
                // taken is chosen again inside PublishIssues.
                await PublishAsync(!isClashToIssueWorkerFeatureFlagEnabled);
            }
            catch (ApiRequestForbiddenException)
            {
                // A forbidden response from the API is shown as the hub issue-limit warning and
                // not as a general error.
                dialogService.ShowModalMessage(new ShowMessageEventArgs(PriraTix.JalsaBex.Addins.Common.Properties.Resources.Error_HubIssueLimitReached, null, MessageType.Warning, MessageButton.OK, 200),
                        OwnerView);
            }
            catch (Exception ex)
            {
                DisplayUnhandledException(Resources.UnexpectedErrorTitle, ex);
            }
            finally
            {
                JalsaBexViewModel.IsLoading = false;
                // The window is closed in every case, including cancellation at the prompt above,
                // which returns before this try.
                OwnerView.Close();
            }
        }
        #endregion Methods that launch the sending of Issues to the server

        protected override void PreparePublish()
        {
            // Whether view state is saved comes from the user's add-in settings. It is set before
            // the base preparation runs.
            SaveViewState = currentUserProvider.CurrentUser.UserAddinSettings.IncludeClashesToIssuesViewState;
            base.PreparePublish();
        }

        protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
        {
            // Always throws. Issues for clashes are built through GetIssuesWithClashesToPublish,
            // which also carries the clash and viewpoint data.
            throw new InvalidOperationException("Use GetIssuesWithClashesToPublish");
        }

        private bool CheckIfClashIsClosed(ClashResultStatus clashStatus)
        {
            // Approved and Resolved are the only statuses treated as closed. Each issue's
            // ClashGroup.IsClashClosed is set from this.
            return clashStatus == ClashResultStatus.Approved || clashStatus == ClashResultStatus.Resolved;
        }

        /// <summary>
        /// An iterator, so none of this runs until a caller enumerates it. Each MoveNext builds
        /// exactly one issue, which lets the callers stream results into a zip file or post them
        /// one at a time as they are produced. Cancellation or an invalidated clash plugin ends the
        /// sequence early with no exception.
        /// </summary>
        private IEnumerable<IssueWithClashesAndViewpoints> GetIssuesWithClashesToPublish(IProgress<ReportProgress> reportProgress)
        {
            // Only the statuses ticked in the list are passed on to ClashService as the set to
            // export.
            var clashContext = new ClashToIssueContext(reportProgress, PublishCancelTokenSource.Token)
                {
                    SelectedStatuses = new HashSet<ClashResultStatus>(ClashStatusToExport.Where(cs => cs.Selected).Select(cs => cs.Status))
                };

            var clashSettings = new ClashServicePropertiesDto
            {
                ClashStatusToExport = this.ClashStatusToExport,
                Context = clashContext,
                ModelInformationProvider = JalsaBexViewModel.ModelInformationProvider,
                SelectedTests = this.SelectedTests,
                Version = this.version,
                ClashPropertiesToExport = this.SelectedClashPropertiesToExport,
                ClashToIssueSettings = new ClashToIssueSettingsDto()
                {
                    IsSaveViewState = this.SaveViewState,
                    MustUpdateJalsaBexStatus = this.mustUpdateJalsaBexStatus,
                    SkipIssueCreationForClosedClashes = this.SkipIssueCreationForClosedClashes,
                    UseClashTestNameAsGroup = this.IssueDetails.UseGroupAsCheckbox.IsChecked,
                    ClashesToIssuesGroupThreshold = this.currentUserProvider.CurrentUser.UserAddinSettings.ClashesToIssuesGroupThreshold,
                    PublishGroupViewpointAndFirstClash = this.PublishGroupViewpointAndFirstClash,
                    UpdateIssueToDefaultProjectStatus = this.UpdateIssueToDefaultProjectStatus
                }
            };
            var clashService = new ClashService(clashSettings);
            ICollection<ClashResultModel> clashResultModels;
            try
            {
                // The clash results and the COM results are both built before the first issue is
                // yielded. If the plugin is invalidated, the sequence ends empty.
                clashResultModels = clashService.GetClashResults(reportProgress);

                if (BuildComClashResults(clashService, reportProgress))
                {
                    yield break;
                }
            }
            catch (OperationCanceledException)
            {
                yield break;
            }

            foreach (var issueIndex in Enumerable.Range(0, clashResultModels.Count))
            {
                // Progress is shown as a whole-number percentage of the issues already done. For
                // example, issue index 3 of 8 gives 3/8×100 = 37.
                reportProgress.Report(
                    new ReportProgress
                    {
                        Title = string.Format(Resources.Progress_PreparingIssue, issueIndex + 1,
                            clashResultModels.Count),
                        CurrentStep = Resources.ClashToIssuesProgressWindowAnalyzingClashReport,
                        ProgressPercentage = (int) ((double) issueIndex / clashResultModels.Count * 100)
                    });

                // C# does not allow yield return inside a try that has a catch. The issue is
                // therefore built inside the try, and the yield comes after it.
                IssueWithClashesAndViewpoints issueWithClashesAndViewpoints;
                try
                {
                    // Creates the actual Issue corpus, viewpoints and Clash object
                    var topIssue = new IssueWithClashesAndViewpoints
                    {
                        IssueWithClash =
                            new IssueWithClashCreationInput { ClashGroup = new ClashGroupInput(), Issue = this.CreateIssueSummaryFromIssueDetails() },
                        ViewpointsSnapshots = new List<SnapshotSummary>()
                    };

                    var clashResultModel = clashResultModels.ElementAt(issueIndex);
                    issueWithClashesAndViewpoints = clashService.CreateApiIssueFromClashResultModel(clashResultModel, topIssue);

                    issueWithClashesAndViewpoints.IssueWithClash.ClashGroup.IsClashClosed = CheckIfClashIsClosed(clashResultModel.ClashResult.Status);
                }
                catch (OperationCanceledException)
                {
                    yield break;
                }

                yield return issueWithClashesAndViewpoints;
            }
        }

        private bool BuildComClashResults(ClashService clashService,
            IProgress<ReportProgress> reportProgress)
        {
            // When Navisworks has invalidated the clash data, the caller ends the issue sequence
            // without building anything.
            if (clashDetectivePlugin.nwInvalidated)
            {
                return true;
            }

            // COM tests are matched to the selected tests by name only. A test whose name appears
            // among the selected tests is included even if it is a different test with the same
            // name.
            var selectedInwOpClashTests = clashDetectivePlugin.Tests().OfType<InwOclClashTest2>()
                .Where(comCt => SelectedTests.Any(ct => ct.Name == comCt.name))
                .ToList();
            clashService.BuildComResults(selectedInwOpClashTests, reportProgress);

            return false;
        }



        /// <summary>
        /// Sums, for each selected test and each ticked status, that test's clash count for the
        /// status. It also counts oversized groups that have clashes in that status. For example, a
        /// test with 40 New and 10 Active clashes and one oversized group holding 5 New clashes
        /// gives 50 issues and 1 skipped group when New and Active are ticked. If oversized groups
        /// are not published as one viewpoint and first clash, the method returns 49.
        /// </summary>
        protected override int GetIssuesToCreateCount()
        {
            int issuesToCreateCount = 0;
            this.numberOfGroupsSkipped = 0;
            foreach (ClashTestModel clashTestModel in SelectedTests)
            {
                foreach (var clashResultStatus in ClashStatusToExport
                             .Where(s => s.Selected)
                             .Select(clashStatusModel => clashStatusModel.StatusFlagIndex))
                {
                    // StatusFlagIndex is the position of the Navisworks status flag, taken here as
                    // a ClashResultStatus. Any index outside the five cases throws.
                    switch ((ClashResultStatus)clashResultStatus)
                    {
                        case ClashResultStatus.New:
                            {
                                issuesToCreateCount += clashTestModel.NewIssues;
                                // A group is counted once for each selected status in which it has
                                // clashes. A group with both New and Active clashes adds 2 when
                                // both statuses are ticked.
                                this.numberOfGroupsSkipped += clashTestModel.OversizedClashGroups.Count(x => x.NewIssues != 0);
                                break;
                            }
                        case ClashResultStatus.Active:
                            {
                                issuesToCreateCount += clashTestModel.ActiveIssues;
                                this.numberOfGroupsSkipped += clashTestModel.OversizedClashGroups.Count(x => x.ActiveIssues != 0);
                                break;
                            }
                        case ClashResultStatus.Reviewed:
                            {
                                issuesToCreateCount += clashTestModel.ReviewedIssues;
                                this.numberOfGroupsSkipped += clashTestModel.OversizedClashGroups.Count(x => x.ReviewedIssues != 0);
                                break;
                            }
                        case ClashResultStatus.Approved:
                            {
                                issuesToCreateCount += clashTestModel.ApprovedIssues;
                                this.numberOfGroupsSkipped += clashTestModel.OversizedClashGroups.Count(x => x.ApprovedIssues != 0);
                                break;
                            }
                        case ClashResultStatus.Resolved:
                            {
                                issuesToCreateCount += clashTestModel.ResolvedIssues;
                                this.numberOfGroupsSkipped += clashTestModel.OversizedClashGroups.Count(x => x.ResolvedIssues != 0);
                                break;
                            }
                        default:
                            throw new InvalidOperationException($"Unexpected clash result status: {clashResultStatus}.");
                    }
                }
            }

            return this.PublishGroupViewpointAndFirstClash ? issuesToCreateCount : issuesToCreateCount - this.numberOfGroupsSkipped;
        }

        /// <summary>
        /// Every path returns null. The outcome is reported to the user through a task dialog, not
        /// through the returned list.
        /// </summary>
        protected override async Task<List<IssueModificationSummary>> PublishIssues()
        {
            if (this.featureFlagsCache.IsFeatureEnabled("ClashToIssueWorker"))
            {
                await BatchPublish();
                
                // Nothing is shown when no zip file was uploaded, for example after cancellation
                // or when no issues were produced.
                if (NumberOfClashOperationsSuccessfullySent == 0)
                {
                    return null;
                }

                // The message counts uploaded zip files, not issues. It uses the plural form only
                // when more than one file was sent.
                var description = NumberOfClashOperationsSuccessfullySent > 1
                    ? string.Format(Resources.ClashToIssueSentMultiple,
                        NumberOfClashOperationsSuccessfullySent)
                    : Resources.ClashToIssueSent;
                // The excluded-group line appears only when oversized groups are left out. It uses
                // the count stored by GetIssuesToCreateCount.
                if (!this.PublishGroupViewpointAndFirstClash)
                {
                    description += Environment.NewLine + string.Format(Resources.ClashToIssue_ExcludedGroup_Oversized, this.numberOfGroupsSkipped);
                }

                var headerDescription = Resources.ClashToIssue_SummaryWindow_MainInstruction;
                var taskDialogAsync = new TaskDialog
                {
                    WindowTitle = Resources.ClashToIssueCommandText,
                    MainInstruction = headerDescription,
                    Content = description,
                    MainIcon = TaskDialogIcon.Information,
                    Width = 260
                };
                var closeButton = new TaskDialogButton(ButtonType.Ok);
                taskDialogAsync.Buttons.Add(closeButton);
                taskDialogAsync.ShowDialog(OwnerView);
                return null;
            }

            var results = await SinglePublish();

            if (!results.Any())
            {
                return null;
            }

            // Results are grouped by outcome and counted. For example, Created, Created and
            // Updated become two lines, "Created: 2" and "Updated: 1", using the localized texts
            // from GetIssueOperationDescription.
            var operations = results.OrderBy(result => result)
                .GroupBy(result => result, result => result,
                    (result, list) => new
                    {
                        Key = GetIssueOperationDescription(result),
                        Count = list.Count()
                    });

            var content = string.Join(Environment.NewLine,
                operations.Select(result => string.Format("{0}: {1}", result.Key, result.Count)));

            if (!this.PublishGroupViewpointAndFirstClash)
            {
                content += Environment.NewLine + string.Format(Resources.ClashToIssue_ExcludedGroup_Oversized, this.numberOfGroupsSkipped);
            }

            var headerDescription2 = Resources.ClashToIssue_SummaryWindow_ImmediateInstruction;
            var taskDialogAsync2 = new TaskDialog
            {
                WindowTitle = Resources.ClashToIssueCommandText,
                MainInstruction = headerDescription2,
                Content = content,
                MainIcon = TaskDialogIcon.Information,
                Width = 260
            };
            var closeButton2 = new TaskDialogButton(ButtonType.Ok);
            taskDialogAsync2.Buttons.Add(closeButton2);
            taskDialogAsync2.ShowDialog(OwnerView);
            return null;
        }

        /// <summary>
        /// Streams every issue into one or more temp zip files and uploads them in order. The
        /// success counter goes up only after a file has been uploaded.
        /// </summary>
        private async Task BatchPublish()
        {
            var listOfFileNames = new List<string>();

            try
            {
                NumberOfClashOperationsSuccessfullySent = 0;
                IEnumerable<IssueWithClashesAndViewpoints> issueDto = GetIssuesWithClashesToPublish(ProgressViewModel.ReportProgress);
                listOfFileNames = CreateZipsToUpload(issueDto);

                for (var index = 0; index < listOfFileNames.Count; index++)
                {
                    ProgressViewModel.ReportProgress.Report(new ReportProgress
                    {
                        CurrentStep = string.Format(Resources.Clashes_Send_Server, index + 1, listOfFileNames.Count)
                    });
                    await jalsaBexApiClient.PublishIssuesWithClashes(apiContextFactory.CreateProjectApiContext(),
                        listOfFileNames[index], PublishCancelTokenSource.Token);
                    NumberOfClashOperationsSuccessfullySent++;
                }
            }
            catch (OperationCanceledException)
            {
                // On cancellation the counter keeps the number of files already sent, and
                // PublishIssues reports that number.
                return;
            }
            finally
            {
                // The temp zip files are deleted whether the upload succeeded, failed or was
                // cancelled.
                listOfFileNames.ForEach(File.Delete);
            }
        }

        /// <summary>
        /// Sends the issues one at a time inside a document transaction. All of them share one
        /// operation ID, so the server can relate the calls of a single publish.
        /// </summary>
        private async Task<List<IssueCreationOperationResult>> SinglePublish()
        {
            var results = new List<IssueCreationOperationResult>();

            IEnumerable<IssueWithClashesAndViewpoints> issueDto = GetIssuesWithClashesToPublish(ProgressViewModel.ReportProgress);

            using (var transaction = new Transaction(Application.MainDocument, "Telrevex Konekt Clashes to issues"))
            {
                try
                {
                    // The loop stops at the smallest of three limits: the expected issue count, a
                    // cancellation request and the end of the lazy sequence. If the sequence
                    // yields fewer issues than expected, the loop simply finishes early.
                    int issuesCount = IssuesToCreateCount;
                    var operationId = Guid.NewGuid();
                    using (IEnumerator<IssueWithClashesAndViewpoints> enumerator = issueDto.GetEnumerator())
                    {
                        for (var index = 0;
                             index < issuesCount && !PublishCancelTokenSource.Token.IsCancellationRequested && enumerator.MoveNext();
                             index++)
                        {
                            ProgressViewModel.ReportProgress.Report(new ReportProgress
                            {
                                CurrentStep =
                                    string.Format(Resources.Clashes_Send_Server, index + 1, issuesCount)
                            });
                            IssueCreationOperationResult result = await jalsaBexApiClient.PublishIssueWithClashes(apiContextFactory.CreateProjectApiContext(),
                                new SingleIssueWithClashesAndViewpoints
                                {
                                    OperationId = operationId,
                                    Issue = enumerator.Current
                                }, PublishCancelTokenSource.Token);
                            results.Add(result);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancelled publish returns the results collected so far and skips Commit.
                    // The using block then disposes the transaction without committing it.
                    return results;
                }

                // The transaction is committed only after every requested issue has been sent.
                transaction.Commit();
            }

            return results;
        }

        private static string GetIssueOperationDescription(IssueCreationOperationResult issueOperationResult)
        {
            string text;
            switch (issueOperationResult)
            {
                case IssueCreationOperationResult.Created:
                    text = Resources.IssueOperationResult_Created;
                    break;
                case IssueCreationOperationResult.Updated:
                    text = Resources.IssueOperationResult_Updated;
                    break;
                case IssueCreationOperationResult.CreatedWithMergedClashes:
                    text = Resources.IssueOperationResult_CreatedWithMergedClashes;
                    break;
                case IssueCreationOperationResult.NothingBecauseIsArchived:
                    text = Resources.IssueOperationResult_NothingBecauseIsArchived;
                    break;
                case IssueCreationOperationResult.NothingBecauseNotAuthorized:
                    text = Resources.IssueOperationResult_NothingBecauseNotAuthorized;
                    break;
                case IssueCreationOperationResult.NothingBecauseSkippingClosedIssueCreation:
                    text = Resources.IssueOperationResult_NothingBecauseSkippingClosedIssueCreation;
                    break;
                case IssueCreationOperationResult.CreatedWithGroupViewpointAndFirstClash:
                    text = Resources.IssueOperationResult_CreatedWithGroupViewpointAndFirstClash;
                    break;
                default:
                    // An outcome value not listed above throws, so each new result kind needs its
                    // own text here.
                    throw new ArgumentOutOfRangeException(nameof(issueOperationResult), issueOperationResult, null);
            }

            return text;
        }

        /// <summary>
        /// Writes each issue as a folder inside a zip file in the temp directory. A new zip file is
        /// started when the current one reaches 1,500,000,000 bytes. The index keeps counting
        /// across files, so folder names never repeat between parts.
        /// </summary>
        private List<string> CreateZipsToUpload(IEnumerable<IssueWithClashesAndViewpoints> issueDto)
        {
            int index = 0;
            var createdZipFilesNames = new List<string>();
            var fileName = Guid.NewGuid() + ".zip";
            var fileNameWithPath = Path.Combine(Path.GetTempPath(), fileName);
            // OpenWrite keeps the file stream open for the archive. Disposing the archive closes
            // that stream.
            var archive = new ZipArchive(File.OpenWrite(fileNameWithPath), ZipArchiveMode.Create);
            try
            {
                createdZipFilesNames.Add(fileNameWithPath);
                foreach (IssueWithClashesAndViewpoints issue in issueDto)
                {
                    PublishCancelTokenSource.Token.ThrowIfCancellationRequested();
                    // The file size is checked only before issues 0, 10, 20 and so on. A file can
                    // therefore grow past the limit by up to ten issues before a new zip file is
                    // started.
                    if (index % 10 == 0)
                    {
                        // The size is read from the file on disk, so it reflects only what the
                        // archive has written so far.
                        if (new FileInfo(fileNameWithPath).Length >= 1500000000)
                        {
                            archive.Dispose();
                            fileName = Guid.NewGuid() + ".zip";
                            fileNameWithPath = Path.Combine(Path.GetTempPath(), fileName);
                            archive = new ZipArchive(File.OpenWrite(fileNameWithPath), ZipArchiveMode.Create);
                            createdZipFilesNames.Add(fileNameWithPath);
                        }
                    }

                    // Each issue folder holds its clash payload serialized as UTF-8 JSON, plus one
                    // entry for each viewpoint snapshot under that snapshot's file name.
                    AddEntry($"IssueWithClash{index}/IssueWithClash{index}.json",
                        Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(issue.IssueWithClash)), archive);
                    foreach (SnapshotSummary viewpointSnapshot in issue.ViewpointsSnapshots)
                    {
                        AddEntry($"IssueWithClash{index}/{viewpointSnapshot.Filename}", viewpointSnapshot.Snapshot,
                            archive);
                    }

                    index++;
                }
            }
            finally
            {
                // Disposing the archive writes the zip directory. A file that is not disposed here
                // cannot be read as a zip.
                archive.Dispose();
            }

            return createdZipFilesNames;
        }

        private static void AddEntry(string fileName, byte[] fileContent, ZipArchive archive)
        {
            using (Stream stream = archive.CreateEntry(fileName).Open())
            {
                stream.Write(fileContent, 0, fileContent.Length);
            }
        }

        /// <summary>
        /// Puts each Navisworks status flag back to its enabled state from when the window opened.
        /// Only flags whose state has changed are touched.
        /// </summary>
        public void CleanupState()
        {
            foreach (var statusAndEnabledState in originalStatusesEnabledState)
            {
                if (statusAndEnabledState.Key.GetEnabled() != statusAndEnabledState.Value)
                {
                    statusAndEnabledState.Key.SetEnabled(statusAndEnabledState.Value);
                }
            }
        }

        /// <summary>
        /// The flag is true when Approved or Resolved is among the ticked statuses. It is
        /// recomputed each time a status checkbox changes.
        /// </summary>
        private void UpdateDoNotCreateNewIssuesForApprovedAndResolvedClashes()
        {
            var selectedStatuses = ClashStatusToExport.Where(s => s.Selected).Select(s => (ClashResultStatus) s.StatusFlagIndex);
            DoNotCreateNewIssuesForApprovedAndResolvedClashes =
                (selectedStatuses.Contains(ClashResultStatus.Approved) || selectedStatuses.Contains(ClashResultStatus.Resolved));
            OnPropertyChanged();
        }

        private void InitializeClashStatusesToExport()
        {
            // Only non-null status flags get a list entry. The list index i is kept as
            // StatusFlagIndex and later taken as a ClashResultStatus.
            for (int i = 0; i < LcClClashReport.NumStatusFlags(); i++)
            {
                LcClStatusFlag statusFlag = LcClClashReport.GetStatusFlag(i);
                if (statusFlag != null)
                {
                    ClashStatusToExport.Add(new ClashStatusModel(i, statusFlag)
                    {
                        OnSelectedChanged = UpdateDoNotCreateNewIssuesForApprovedAndResolvedClashes
                    });
                    // The starting enabled state is recorded so CleanupState can undo changes made
                    // while the window is open.
                    originalStatusesEnabledState.Add(statusFlag, statusFlag.GetEnabled());
                }
            }
        }

        private void InitializeClashPropertiesToExport()
        {
            // Required IDs are enabled and locked. Hidden IDs are left out of the list unless they
            // are also required.
            var requiredIds = GetIdsFromConfiguration("clashReportRequiredIds");
            var hiddenIds = GetIdsFromConfiguration("clashReportHiddenIds");

            // The select-all entry is added first. All other entries are sorted by Name and
            // appended after it, so select-all always stays at the top.
            ClashPropertiesToExport.Add(ClashPropertyModel.CreateSelectAllItem());
            var tempClashPropertiesToExport = new ObservableCollection<ClashPropertyModel>();

            for (int i = 0; i < LcClClashReport.NumReportFields(); i++)
            {
                // Report field positions are mapped to logical IDs. A negative result means the
                // field has no logical ID and is skipped.
                int logicalIndex = ClashReportFieldIndexMapper.ToLogicalIndex(i);
                if (logicalIndex < 0)
                {
                    continue;
                }

                bool isHidden = hiddenIds.Contains(logicalIndex);
                bool isRequired = requiredIds.Contains(logicalIndex);

                if (isHidden && !isRequired)
                {
                    continue;
                }

                LcClReportField clashReportField = LcClClashReport.GetReportField(i);
                if (clashReportField != null)
                {
                    var clashPropertyModel = new ClashPropertyModel(logicalIndex, clashReportField);

                    // A field that is both hidden and required is still enabled and locked, but it
                    // is not added to the visible list.
                    if (isRequired)
                    {
                        clashPropertyModel.SetEnabled(true);
                        clashPropertyModel.Locked = true;
                    }

                    if (!isHidden)
                    {
                        tempClashPropertiesToExport.Add(clashPropertyModel);
                    }
                }
            }

            AddClashPropertiesNotPresentInReport(tempClashPropertiesToExport);

            ClashPropertiesToExport.AddRange(tempClashPropertiesToExport.OrderBy(cp => cp.Name));
        }

        /// <summary>
        /// Adds entries for configured properties that have no report field. Each is named from the
        /// Description attribute of its ClashPropertyField value.
        /// </summary>
        private static void AddClashPropertiesNotPresentInReport(ObservableCollection<ClashPropertyModel> collection)
        {
            var clashPropertiesNotPresentInClashReport = GetIdsFromConfiguration("clashPropertyIdsNotPresentInClashReport");

            foreach (int id in clashPropertiesNotPresentInClashReport)
            {
                ClashPropertyField clashPropertyField = (ClashPropertyField)id;

                var clashPropertyModel = new ClashPropertyModel(id, clashPropertyField.GetDescriptionAttribute());
                collection.Add(clashPropertyModel);
            }
        }

        /// <summary>
        /// Reads a comma-separated list of integers from the app settings. A missing key gives an
        /// empty set, and duplicate IDs collapse into one. A value that cannot be parsed, including
        /// an empty string, makes int.Parse throw.
        /// </summary>
        private static HashSet<int> GetIdsFromConfiguration(string configuration)
        {
            Configuration jalsaBexConfiguration = JalsaBexUserControl.JalsaBexConfiguration;

            var fieldsId = new HashSet<int>();
            KeyValueConfigurationElement idList = jalsaBexConfiguration.AppSettings.Settings[configuration];

            if (idList != null)
            {
                foreach (string id in idList.Value.Split(','))
                {
                    fieldsId.Add(int.Parse(id));
                }
            }

            return fieldsId;
        }

        private static Version GetAddinsCommonVersion()
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(typeof(JalsaBexViewModel).Assembly.Location);
            return new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart);
        }

        /// <summary>
        /// Reloads the clash tests each time the window is activated, so counts and warnings follow
        /// changes made in Clash Detective.
        /// </summary>
        private void OnWindowActivated()
        {
            ClashTestSelector.RefreshClashTests(this.PublishGroupViewpointAndFirstClash);
            PopulateClashWarning();
        }

        private void InitializeIssueDetailUseGroupAsCheckbox()
        {
            // The checkbox is replaced with a new instance. RestoreSavedClashProperties then sets
            // its IsChecked, so this must run before restoring.
            IssueDetails.UseGroupAsCheckbox = new UseGroupNameAsCheckbox
            {
                Show = true,
                Label = Resources.Label_UseClashTestNameAsGroup
            };
        }
    }
}
