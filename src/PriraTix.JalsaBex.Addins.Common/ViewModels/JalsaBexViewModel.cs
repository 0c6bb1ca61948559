/*
 * Drives the add-in's issue list panel. It holds the selected hub and project, loads hubs,
 * projects, project settings and paged issues through the API client, and exposes bound
 * collections, flags and commands to the view. Choosing a hub first resolves the user for that
 * hub, or enters a tenant-restricted state that a tenant sign-in can lift, and then reloads
 * projects. Choosing a project reloads feature flags, permissions, project details and filter
 * option lists, then the first page of issues. Selection counting depends on each issue view
 * model's PropertyChanged being wired to IssueOnPropertyChanged, and the bulk selection methods
 * detach and reattach that handler around their loops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using AsyncAwaitBestPractices.MVVM;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using PriraTix.JalsaBex.Addins.Common.Views.Page;
using PriraTix.JalsaBex.Addins.Common.WcfCompatibility;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Model.v3.Issue;
using Unity;
using FrontEndUser = PriraTix.JalsaBex.Addins.Common.Models.FrontEndUserModel;
using ProjectIssuePriority = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssuePriority;
using IssueSortInfos = PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueSortInfos;
using ProjectIssueType = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssueType;
using ProjectUser = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectUser;
using ProjectSummary = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary;
using ProjectLifecycleStatus = PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectStatus;
using ProjectDetail = JalsaBex.Common.WebAPI.Models.Model.v3.Project.ProjectDetail;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Relies on the base ViewModel for OnPropertyChanged, Dispatcher and OnUIThread. Many setters
    /// raise change notices for computed properties that read their field (Loading,
    /// IssueCountLabel, IsAccessRestricted, LoadMoreItemsAvailable), because computed getters raise
    /// nothing themselves.
    /// </summary>
    public class JalsaBexViewModel : ViewModel
    {
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubProvider;
        private readonly IPageNavigator pageNavigator;
        private readonly ISessionManager sessionManager;
        private readonly IConfigurationProvider configurationProvider;
        private readonly OauthCredentialCache credentialCache;
        private readonly IWindowManager windowManager;
        private readonly IPermissionService permissionService;
        private readonly EntraTenantLoginService entraTenantLoginService;
        private readonly IApiContextFactory apiContextFactory;
        private readonly IDialogService dialogService;
        private bool displayFilter;
        private bool filteringOn;
        private bool issueListFilterPanelVisible;
        private bool issueClippedOrSelected;
        /// <summary>
        /// Set to true by LoadProjectAndIssues and cleared by the first LoadProjectDetailsTask that
        /// reaches its end. The user's default filter template is therefore filled once per project
        /// selection and not again on each refresh or filter apply.
        /// </summary>
        private bool isProjectFirstLoadAfterSelection;
        private string loadingText = Resources.BusyIndicator_PleaseWait;
        private bool hubsLoading;
        private bool issuesLoading;
        private bool projectsLoading;
        private bool projectSettingsLoading;
        private bool executingCommand;
        private HubDetail selectedHub;
        /// <summary>
        /// Starts true, so the "load more" affordance stays hidden until a load reports fewer
        /// issues than the server total.
        /// </summary>
        private bool allItemsLoaded = true;
        private ProjectSummary selectedProject;
        private ApplicationCommand selectedSplitButtonCommand;
        private string userDisplayName;
        private UpdateInformationViewModel updateInformation;
        private int issueCount;
        private int totalUserProjectIssueCount;
        private bool canViewIssue = true;
        private bool canCreateIssue = true;
        private bool canEditIssue = true;
        private bool canArchiveIssue = true;
        private bool canEditOrArchiveIssue = true;
        /// <summary>
        /// Several places write this field directly, not through AreAllIssuesSelected. That updates
        /// the flag without running the property's bulk select or deselect loops.
        /// </summary>
        private bool areAllIssuesSelected;
        private int selectedIssuesCount;
        private bool selectingOverlays;
        private bool skipSelectAllLogicIssue;
        private double backgroundImageHeight;
        private double actionsMenuMarginBottom;
        private bool isEntraSsoRestricted;
        private bool isTenantSignInInProgress;
        private string restrictedTenantDomain;
        /// <summary>
        /// Kept without change notice because only the sign-in command reads it, to pass the tenant
        /// id to the login service.
        /// </summary>
        private string restrictedTenantId;
        /// <summary>
        /// Null when no tenant sign-in is in flight. Each attempt creates a new source, and
        /// CancelTenantSignIn cancels, disposes and clears it when the hub changes or the user logs
        /// out.
        /// </summary>
        private CancellationTokenSource tenantSignInCts;

        /// <summary>
        /// Feature-flag key read in LoadProjectAndIssues. The filter panel's unlinked-issue option
        /// is enabled only when this flag is on and the host's main window title also matches.
        /// </summary>
        private const string UNLINKED_ISSUE_FLAG_KEY = "UnlinkedIssues";

        /// <summary>
        /// True only when a project is selected and viewing issues is denied. With no project it
        /// stays false, so the restricted notice never shows on an empty selection. Because it is
        /// computed, the permission setters and the load paths raise its change notice explicitly.
        /// </summary>
        public bool IsAccessRestricted
        {
            get
            {
                return SelectedProject != null && !CanViewIssue;
            }
        }

        public bool IsEntraSsoRestricted
        {
            get
            {
                return isEntraSsoRestricted;
            }

            private set
            {
                if (isEntraSsoRestricted == value)
                {
                    return;
                }

                isEntraSsoRestricted = value;
                OnPropertyChanged(nameof(IsEntraSsoRestricted));
            }
        }

        /// <summary>
        /// Private, but it still notifies so that EntraSsoRestrictedMessage, which formats this
        /// domain in, rebinds whenever the domain changes.
        /// </summary>
        private string RestrictedTenantDomain
        {
            get
            {
                return restrictedTenantDomain;
            }

            set
            {
                restrictedTenantDomain = value;
                OnPropertyChanged(nameof(RestrictedTenantDomain));
                OnPropertyChanged(nameof(EntraSsoRestrictedMessage));
            }
        }

        public string EntraSsoRestrictedMessage
        {
            get
            {
                // Formatted with the current UI culture on every read. A null domain is inserted
                // as an empty string by string.Format.
                return string.Format(CultureInfo.CurrentUICulture, Resources.IssueList_Label_EntraSsoRestricted_Message, RestrictedTenantDomain);
            }
        }

        public bool IsTenantSignInInProgress
        {
            get
            {
                return isTenantSignInInProgress;
            }

            private set
            {
                if (isTenantSignInInProgress == value)
                {
                    return;
                }

                isTenantSignInInProgress = value;
                OnPropertyChanged(nameof(IsTenantSignInInProgress));
            }
        }

        public IAsyncCommand SignInWithMicrosoftCommand { get; }

        /// <summary>
        /// When true, the AreAllIssuesSelected setter only stores and announces the new value and
        /// skips the select and deselect loops. LoadIssuesNextPage sets it around clearing the
        /// header checkbox.
        /// </summary>
        public bool SkipSelectAllLogicIssue
        {
            get => skipSelectAllLogicIssue;
            set
            {
                skipSelectAllLogicIssue = value;
                OnPropertyChanged(nameof(SkipSelectAllLogicIssue));
            }
        }

        public bool AreAllIssuesSelected
        {
            get => areAllIssuesSelected;
            set
            {
                // The early return keeps a binding that writes back the same value from re-running
                // the bulk selection over every visible issue.
                if (areAllIssuesSelected == value) return;

                areAllIssuesSelected = value;
                OnPropertyChanged(nameof(AreAllIssuesSelected));

                if (!SkipSelectAllLogicIssue)
                {
                    if (areAllIssuesSelected)
                    {
                        ForceSelectAllIssues();
                    }
                    else
                    {
                        ForceDeselectAllIssues();
                    }
                }
            }
        }

        /// <summary>
        /// Only visible issues are touched, so issues hidden by clipping keep their selection. The
        /// handler is detached first so that each IsSelected change does not separately adjust
        /// SelectedIssuesCount and recompute AreAllIssuesSelected. The count is then rebuilt once,
        /// over all Issues, before the handler is reattached.
        /// </summary>
        private void ForceDeselectAllIssues()
        {
            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged -= IssueOnPropertyChanged;
            }

            foreach (var issueViewModel in VisibleIssues)
            {
                issueViewModel.IsSelected = false;
            }

            UpdateSelectedIssuesCount();

            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged += IssueOnPropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors ForceDeselectAllIssues, but the handlers are reattached before the recount. The
        /// recount covers all Issues, including hidden ones, so previously selected hidden issues
        /// still count.
        /// </summary>
        private void ForceSelectAllIssues()
        {
            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged -= IssueOnPropertyChanged;
            }

            foreach (var issueViewModel in VisibleIssues)
            {
                issueViewModel.SelectIssue();
            }

            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged += IssueOnPropertyChanged;
            }

            UpdateSelectedIssuesCount();
        }

        /// <summary>
        /// Changes are ignored when the value is the same. IssueOnPropertyChanged adjusts it by one
        /// per issue, while the bulk methods and project loading overwrite it.
        /// </summary>
        public int SelectedIssuesCount
        {
            get => selectedIssuesCount;
            set
            {
                if (selectedIssuesCount != value)
                {
                    selectedIssuesCount = value;
                    OnPropertyChanged(nameof(SelectedIssuesCount));
                }
            }
        }

        /// <summary>
        /// Raised after every LoadIssues pass that does not throw, including passes where nothing
        /// was fetched because no project is selected or viewing is denied.
        /// </summary>
        public event EventHandler IssuesReloaded;

        public event EventHandler UserApplicationSettingsChanged;

        public ObservableCollection<ApplicationCommand> AddButtonCommands { get; } = new ObservableCollection<ApplicationCommand>();
        
        /// <summary>
        /// ObservableCollectionEx exposes SupressNotification, which LoadIssues switches on during
        /// a bulk fill and off again afterwards.
        /// </summary>
        public ObservableCollectionEx<IssueViewModel> Issues { get; } = new ObservableCollectionEx<IssueViewModel>();

        public ObservableCollection<HubDetail> Hubs { get; } = new ObservableCollection<HubDetail>();

        /// <summary>
        /// Private. The view binds to OrderedProjects, a sorted view over this same instance, so
        /// the collection must be cleared and refilled in place rather than replaced.
        /// </summary>
        private ObservableCollection<ProjectSummary> Projects { get; } = new ObservableCollection<ProjectSummary>();

        public ObservableCollection<ProjectIssuePriority> ProjectPriorities { get; } = new ObservableCollection<ProjectIssuePriority>();

        public ObservableCollection<ProjectIssueStatus> ProjectStatus { get; } = new ObservableCollection<ProjectIssueStatus>();

        public ObservableCollection<ProjectIssueType> ProjectTypes { get; } = new ObservableCollection<ProjectIssueType>();
        
        public ObservableCollection<ProjectZone> ProjectZones { get; } = new ObservableCollection<ProjectZone>();

        public ObservableCollection<ProjectPhase> ProjectPhases { get; } = new ObservableCollection<ProjectPhase>();

        public ObservableCollection<ProjectIssueDiscipline> ProjectDisciplines { get; } = new ObservableCollection<ProjectIssueDiscipline>();

        public ObservableCollection<ProjectTeam> ProjectTeams { get; } = new ObservableCollection<ProjectTeam>();

        public ObservableCollection<ProjectAttributeDetail> ProjectAttributes { get; } = new ObservableCollection<ProjectAttributeDetail>();

        /// <summary>
        /// Replaced as a whole by LoadProjectUsers. The project-user lookup in
        /// LoadProjectDetailsTask reads it afterwards.
        /// </summary>
        public IEnumerable<ProjectUser> ProjectUsers { get; private set; } = new List<ProjectUser>();

        /// <summary>
        /// Filled from a separate API call and feeds the status filter. ProjectStatus, by contrast,
        /// holds the statuses in the project detail and is used when converting fetched issues.
        /// </summary>
        public ObservableCollection<ProjectIssueStatus> AllProjectStatuses { get; } = new ObservableCollection<ProjectIssueStatus>();

        /// <summary>
        /// Stores the injected services, builds the sorted and filtered collection views, creates
        /// the commands it owns, reads an optional page size and subscribes to point-picker and
        /// logout events. The other command properties with public setters are left for the host to
        /// assign.
        /// </summary>
        public JalsaBexViewModel(
            AddinReferenceBase addinReference,
            JalsaBexApiClient apiClient,
            IVisibleClashSpheres visibleClashSpheres,
            IFeatureFlagsCache featureFlagsCache,
            IModelInformationProvider modelInformationProvider,
            ICurrentUserProvider currentUserProvider,
            IApiContextFactory apiContextFactory,
            ICurrentProjectAndHubContextProvider currentProjectAndHubProvider,
            UpdateInformationViewModel updateInformationViewModel,
            IPageNavigator pageNavigator,
            IDialogService dialogService,
            ISessionManager sessionManager,
            IConfigurationProvider configurationProvider,
            OauthCredentialCache credentialCache,
            IWindowManager windowManager,
            IPermissionService permissionService,
            EntraTenantLoginService entraTenantLoginService)
        {
            this.currentUserProvider = currentUserProvider;
            this.currentProjectAndHubProvider = currentProjectAndHubProvider;
            this.pageNavigator = pageNavigator;
            this.sessionManager = sessionManager;
            this.configurationProvider = configurationProvider;
            this.credentialCache = credentialCache;
            this.windowManager = windowManager;
            this.permissionService = permissionService;
            this.entraTenantLoginService = entraTenantLoginService;
            this.apiContextFactory = apiContextFactory;
            this.dialogService = dialogService;
            ApiClient = apiClient;
            VisibleClashSpheres = visibleClashSpheres;
            ModelInformationProvider = modelInformationProvider;
            AddinReference = addinReference;
            FeatureFlagsCache = featureFlagsCache;
            UpdateInformation = updateInformationViewModel;

            // The issue view shows only issues whose IsVisible is true. The filter is re-evaluated
            // when the view refreshes or when items are added.
            ViewIssues = CollectionViewSource.GetDefaultView(Issues);
            ViewIssues.Filter = issue => ((IssueViewModel)issue).IsVisible;

            OrderedProjects = CollectionViewSource.GetDefaultView(Projects);
            // Projects are sorted by lifecycle status first and by name within each status, so
            // projects sharing a status appear alphabetically.
            OrderedProjects.SortDescriptions.Add(new SortDescription(nameof(ProjectSummary.ProjectStatus), ListSortDirection.Ascending));
            OrderedProjects.SortDescriptions.Add(new SortDescription(nameof(ProjectSummary.Name), ListSortDirection.Ascending));

            OrderedHubs = CollectionViewSource.GetDefaultView(Hubs);
            OrderedHubs.SortDescriptions.Add(new SortDescription(nameof(HubDetail.Name), ListSortDirection.Ascending));

            // Logout and tenant sign-in share HandleLogoutException as their error callback, so a
            // failure in either shows the unexpected-error dialog.
            LogoutCommand = new AsyncCommand(sessionManager.Logout, null, HandleLogoutException);
            SignInWithMicrosoftCommand = new AsyncCommand(ExecuteSignInWithMicrosoftAsync, null, HandleLogoutException);

            FilterOptions = new FilterOptionsViewModel()
            {
                ApplyFilterCommand = new RelayCommand(ApplyFilter, o => true)
            };

            // Clears the backing field directly and then runs DeselectAllIssues, which deselects
            // the visible issues. It then starts the first-page reload and the project-details
            // reload. Neither is awaited, so both run together on the UI context.
            RefreshFilterCommand = new RelayCommand(() =>
            {
                areAllIssuesSelected = false;
                DeselectAllIssuesCommand.Execute(null);
                LoadIssuesFirstPage();
                LoadProjectDetails();
            }, o => SelectedProject != null && !Loading);

            // Unlike refresh, this stays enabled during loading and only needs a selected project.
            ResetFilterCommand = new RelayCommand(() =>
            {
                areAllIssuesSelected = false;
                DeselectAllIssuesCommand.Execute(null);
                ResetFilters();
            }, o => SelectedProject != null);
            LoadMoreIssuesCommand = new RelayCommand(LoadIssuesNextPage, o => SelectedProject != null);
            // Toggling needs at least one loaded issue and edit permission from the permission
            // service, not the cached CanEditIssue flag.
            ToggleIssuesSelectionCommand = new RelayCommand(ToggleIssuesSelection, o => Issues.Any() && permissionService.CanEditIssue());
            DeselectAllIssuesCommand = new RelayCommand(DeselectAllIssues, o => Issues.Any(x => x.IsSelected));
            // Settings can be opened only when the current user has both the user settings and the
            // default settings objects.
            OpenSettingsCommand = new RelayCommand(OpenSettingsView, o => CurrentUser != null && CurrentUser.UserAddinSettings != null && CurrentUser.DefaultUserAddinSettings != null);
            // Captures the dispatcher of the thread that constructs this view model, which is
            // expected to be the UI thread.
            MultiEditSelectedIssuesCommand = new MultiEditIssuesCommand(this, dialogService, Dispatcher.CurrentDispatcher, permissionService);

            // The optional "issueRetrievalPageSize" setting overrides the default page size of 100
            // only if it parses as a positive integer. For example, "50" gives 50, while "0" or
            // "abc" keeps 100.
            var appSetting = JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings["issueRetrievalPageSize"];
            if (appSetting != null && int.TryParse(appSetting.Value, out var retrievalPageSize) && retrievalPageSize > 0)
                IssuesActualPageTake = retrievalPageSize;

            // The picker events are subscribed only when the host supports manual locations.
            // Starting a pick shows the location page, and finishing returns to the issue list.
            if (AddinReference.SupportedFeatures.IsSupported(AddinFeature.AddManualLocation))
            {
                var pickingService = IocContainer.Instance.Resolve<IUserPointPickerService>();

                pickingService.StartedPicking += UserPointPicker_StartedPicking;
                pickingService.PickingDone += UserPointPicker_PickingDone;
            }

            // Sets the initial panel dimensions. With no user settings available,
            // CanSeeFilterIssuesBaseOnClipping is false, so the NoFilterIssues preset applies.
            ChangeUIDimensions();

            sessionManager.LoggedOut += SessionManager_LoggedOut;

            // Issues is still empty during construction, so the count starts at 0 and the loop
            // attaches nothing. FillIssueList wires the handler for each issue as it is created.
            UpdateSelectedIssuesCount();
            foreach (var issue in Issues)
            {
                issue.PropertyChanged += IssueOnPropertyChanged;
            }
        }

        /// <summary>
        /// Counts across all Issues, hidden ones included, so the count can exceed the number of
        /// rows the view shows.
        /// </summary>
        private void UpdateSelectedIssuesCount()
        {
            SelectedIssuesCount = Issues.Count(issue => issue.IsSelected);
        }

        /// <summary>
        /// Keeps SelectedIssuesCount in step one issue at a time. No increment happens while
        /// AreAllIssuesSelected is already true, and a decrement never goes below 0. For example,
        /// with 3 issues and 2 selected, selecting the third moves the count from 2 to 3, and the
        /// recalculation below then sets the all-selected flag.
        /// </summary>
        private void IssueOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IssueViewModel.IsSelected))
            {
                var issue = (IssueViewModel)sender;

                if (issue.IsSelected && !AreAllIssuesSelected)
                {
                    SelectedIssuesCount++;
                }
                else if (!issue.IsSelected && SelectedIssuesCount > 0)
                {
                    SelectedIssuesCount--;
                }

                RecalculateAreAllIssuesSelected();

                // Raises the notice again even when the setter above already announced the new
                // count.
                OnPropertyChanged(nameof(SelectedIssuesCount));
            }
        }

        /// <summary>
        /// Computed over all Issues, not only visible ones, and writes the field to bypass the
        /// setter's bulk loops. An empty list yields true, because All holds vacuously.
        /// </summary>
        private void RecalculateAreAllIssuesSelected()
        {
            var newValue = Issues.All(issue => issue.IsSelected);

            if (areAllIssuesSelected != newValue)
            {
                areAllIssuesSelected = newValue;
                OnPropertyChanged(nameof(AreAllIssuesSelected));
            }
        }

        private void HandleLogoutException(Exception exception)
        {
            dialogService.DisplayUnhandledException(Resources.Error_Unexpected, exception, Dispatcher);
        }

        /// <summary>
        /// Logging out cancels any tenant sign-in, leaves the restricted state and clears the
        /// projects and the user. The CurrentUser setter then also clears UserDisplayName.
        /// </summary>
        private void SessionManager_LoggedOut(object sender, EventArgs e)
        {
            CancelTenantSignIn();
            IsEntraSsoRestricted = false;
            Projects.Clear();
            CurrentUser = null;
        }

        public IDisposable BeginExecuteCommand()
        {
            return BeginExecuteCommand(Resources.BusyIndicator_PleaseWait);
        }

        /// <summary>
        /// Call inside a using block. Setting the flag raises Loading, which disables commands
        /// gated on it. Disposal restores the default busy text and asks WPF to re-query CanExecute
        /// so those commands re-enable.
        /// </summary>
        public IDisposable BeginExecuteCommand(string text)
        {
            IsExecutingCommand = true;
            LoadingText = text;
            return new DisposableCallback(() =>
            {
                IsExecutingCommand = false;
                LoadingText = Resources.BusyIndicator_PleaseWait;
                CommandManager.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// Returns null without calling the API when either the hub or the project is missing. The
        /// context factory supplies the project scope.
        /// </summary>
        private async Task<ProjectDetail> GetProjectDetailsAsync()
        {
            if (SelectedHub == null || SelectedProject == null)
            {
                return null;
            }

            var context = apiContextFactory.CreateProjectApiContext();

            return await ApiClient.GetProjectDetails(context).ConfigureAwait(true);
        }

        /// <summary>
        /// With no hub selected, returns an empty list and never calls the API.
        /// </summary>
        public async Task<IEnumerable<ProjectSummary>> GetUserProjectsAsync()
        {
            if (SelectedHub == null)
            {
                return new List<ProjectSummary>();
            }

            return await ApiClient.GetProjects(SelectedHub.Id).ConfigureAwait(true);
        }

        /// <summary>
        /// Snapshots the pending filter choices into the applied filter. LoadIssuesSummary reads
        /// the applied filter and sort only while FilteringOn is true. Selection is cleared, then
        /// issues and project details reload without being awaited.
        /// </summary>
        private void ApplyFilter()
        {
            DisplayFilter = false;
            FilteringOn = true;

            FilterOptions.SetAppliedFilters();

            areAllIssuesSelected = false;
            DeselectAllIssuesCommand.Execute(null);
            LoadIssuesFirstPage();
            LoadProjectDetails();
        }

        /// <summary>
        /// Deletes every shown sphere whose key is not a clash of a loaded issue. For example,
        /// spheres {A, B, C} and loaded clashes {A, C} leave only A and C, with B deleted.
        /// </summary>
        private void ResetVisibleClashesAfterLoadIssues(IEnumerable<IssueViewModel> loadedIssues)
        {
            var allIssuesClashes = new List<string>();

            foreach (var issue in loadedIssues.Where(x => x.GetAllAvailableClashes().Count > 0))
            {
                allIssuesClashes.AddRange(issue.GetAllAvailableClashes().Select(clash => clash.UniqueId));
            }

            IEnumerable<string> allHiddenClashes = VisibleClashSpheres.GetAllKeys().Except(allIssuesClashes);

            VisibleClashSpheres.DeleteSpheres(allHiddenClashes.ToList());
        }

        /// <summary>
        /// Marks an issue as clash-shown when any of its clashes still has a sphere. The dictionary
        /// serves only as a fast key lookup.
        /// </summary>
        private void ReapplyIsClashShownFlagWithVisibleClashes(IEnumerable<IssueViewModel> loadedIssues)
        {
            var allVisibleClashIdsDictionary = VisibleClashSpheres.GetAllKeys().ToDictionary(k => k, k => k);

            foreach (IssueViewModel issue in loadedIssues)
            {
                issue.IsClashShown = issue.GetAllAvailableClashes().Any(c => allVisibleClashIdsDictionary.ContainsKey(c.UniqueId));
            }
        }

        /// <summary>
        /// Fetches one page and appends it, or replaces the list when resetList is true. It then
        /// updates the counts, sphere state and load-more flags. Errors show a dialog, and
        /// IssuesLoading is reset whatever happens.
        /// </summary>
        private async Task LoadIssues(int skip, int take, bool resetList, bool isFirstIssueLoad = false)
        {
            try
            {
                IssuesLoading = true;
                
                // Notification is switched back on before Clear, so the view sees the reset even
                // if an earlier fill left suppression on.
                if (resetList)
                {
                    Issues.SupressNotification = false;
                    Issues.Clear();
                }

                // Issues are requested only for a selected project when the permission service
                // allows viewing. Otherwise the panel is hidden and both counts drop to 0.
                if (SelectedProject != null && permissionService.CanViewIssue())
                {
                    var issuesSummary = await LoadIssuesSummary(skip, take).ConfigureAwait(true);

                    // Notifications are suppressed while the whole page is added and switched back
                    // on afterwards, which keeps the view from reacting to each single add.
                    Issues.SupressNotification = true;
                    
                    FillIssueList(issuesSummary);
                    
                    Issues.SupressNotification = false;
                    
                    // IssueCount is the number of issues now held, which grows with each page.
                    // TotalUserProjectIssueCount is the server's total for the current filter.
                    IssueCount = Issues.Count();
                    TotalUserProjectIssueCount = issuesSummary.UserProjectIssuesCount;
                    
                    ResetVisibleClashesAfterLoadIssues(Issues);
                    ReapplyIsClashShownFlagWithVisibleClashes(Issues);
                    IssueListFilterPanelVisible = true;
                }
                else
                {
                    IssueListFilterPanelVisible = false;
                    IssueCount = 0;
                    TotalUserProjectIssueCount = 0;
                }

                IssuesReloaded?.Invoke(this, EventArgs.Empty);

                // For example, 100 loaded of 250 leaves more to load, while 250 of 250 or an empty
                // result marks everything as loaded.
                AllItemsLoaded = IssueCount == 0 || IssueCount >= totalUserProjectIssueCount;

                // Pinpoints are drawn only on the first load after a project is chosen, and only
                // where the host supports overlays. Paging and refreshes do not redraw them.
                if (ArePinpointsOverlaysEnabled & isFirstIssueLoad)
                {
                    ShowPinpoints(Issues.ToList(), resetList);
                }

                // Commands whose CanExecute depends on Issues or the loading flags are re-queried
                // now that both have changed.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (NoProjectSelectedException)
            {
                // Do nothing, as there is no project to load issues for. Return to avoid expensive calls when changing hubs.
            }
            catch (Exception exception)
            {
                // Any other failure is shown through OnAsyncException and not rethrown.
                OnAsyncException(new ExceptionEventArgs(exception));
            }
            finally
            {
                IssuesLoading = false;
            }
        }

        /// <summary>
        /// Converts each fetched issue and resolves its priority and type by id against the project
        /// lists loaded from the project detail. When no id matches, that field stays null. Feature
        /// support is read once for the whole batch.
        /// </summary>
        private void FillIssueList(IssuesListResult issuesSummary)
        {
            var areClashSpheresAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.ClashSpheres);
            var isSaveViewStateAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.RestoreViewState);
            var isIsolateElementsAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.IsolateElements);
            var canAddManualLocation = AddinReference.SupportedFeatures.IsSupported(AddinFeature.AddManualLocation);

            foreach (var issue in issuesSummary.Issues.Select(i => i.ToIssueWcfCompatibility(ProjectStatus)))
            {
                issue.Priority = ProjectPriorities
                    .Select(x => x.ToExternalPriority())
                    .FirstOrDefault(i => i.Id == issue.PriorityId);

                issue.Type = ProjectTypes
                    .Select(x => x.ToExternalType())
                    .FirstOrDefault(i => i.Id == issue.TypeId);

                // The project can be cleared while the fetch is awaited, for example by a hub
                // change. Throwing here stops the loop, and LoadIssues catches this exception
                // without reporting it.
                if (SelectedProject == null)
                {
                    throw new NoProjectSelectedException();
                }

                // Each issue view model receives the command instances held at this moment. A
                // command assigned later reaches only issues created after the assignment.
                var viewModel = new IssueViewModel(SelectedProject.Id, issue, this)
                {
                    CanAddManualLocation = canAddManualLocation,
                    DeselectAllIssuesCommand = DeselectAllIssuesCommand,
                    EditIssueCommand = EditIssueCommand,
                    OpenIssueOnWebCommand = OpenIssueOnWebCommand,
                    ArchiveIssueCommand = ArchiveIssueCommand,
                    BulkArchiveIssueCommand = BulkArchiveIssueCommand,
                    ViewInModelCommand = ViewInModelCommand,
                    ShowClashSphereCommand = ShowClashSphereCommand,
                    HideClashSphereCommand = HideClashSphereCommand,
                    ShowClashPinpointCommand = ShowClashPinpointCommand,
                    HideClashPinpointCommand = HideClashPinpointCommand,
                    RestoreViewStateCommand = HideSavedElementsCommand,  //Hides any element that has been unhidden with IsolateElementsCommand
                    IsolateElementsCommand = IsolateElementsCommand,
                    AreClashSpheresAvailable = areClashSpheresAvailable,
                    IsSaveViewStateAvailable = isSaveViewStateAvailable,
                    IsIsolateElementsAvailable = isIsolateElementsAvailable,
                    AddManualLocationToIssueCommand = AddManualLocationToIssueCommand,
                    AppendActiveViewpointToIssueCommand = AppendActiveViewpointToIssueCommand,
                    UpdateActiveViewpointCommand = UpdateActiveViewpointCommand,
                    IssueSummary = issuesSummary.Issues.FirstOrDefault(i => i.Id == issue.Id),
                    ViewEditButtonText = ViewEditButtonText,
                    CanEditIssue = CanEditIssue
                };

                // Wiring the handler per issue is what makes individual checkbox changes update
                // SelectedIssuesCount.
                viewModel.PropertyChanged += IssueOnPropertyChanged;
                Issues.Add(viewModel);
            }
        }

        /// <summary>
        /// Without filtering, an empty filter and a default sort are sent, so the server returns
        /// unfiltered issues. The context is built from the hub and project provider rather than
        /// the local fields.
        /// </summary>
        private async Task<IssuesListResult> LoadIssuesSummary(int skip, int take)
        {
            var filterToApply = FilteringOn ? FilterOptions.AppliedIssueFilter : new IssueFilter();
            var sortInfo = FilteringOn ? FilterOptions.AppliedIssueSortInfo : new IssueSortInfos();
            var context = new ProjectApiContext(currentProjectAndHubProvider.SelectedHub.Id, currentProjectAndHubProvider.SelectedProject.Id);
            var sortExpression = sortInfo.ToWebApiSortExpression();
            var issueFilterSummary = filterToApply.ToWebApiIssueFilterSummary();

            return await ApiClient.GetIssues(context, skip, take, sortExpression, issueFilterSummary);
        }

        /// <summary>
        /// A reset first hides all existing clash and view pinpoints. When no user settings exist,
        /// both the visible-by-default option and the billboard option count as true, so pinpoints
        /// are shown.
        /// </summary>
        private void ShowPinpoints(List<IssueViewModel> issueList, bool resetList)
        {
            if (resetList)
            {
                HideAllClashPinpointsCommand?.Execute(null);
                HideAllViewPinpointsCommand?.Execute(null);
            }

            if (!(CurrentUser?.UserAddinSettings?.ArePinpointsVisibleByDefault ?? true))
            {
                return;
            }

            ShowAllViewPinpointsCommand?.Execute(issueList);

            if (CurrentUser?.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres ?? true)
            {
                ShowAllClashPinpointsCommand?.Execute(issueList);
            }
        }

        /// <summary>
        /// The setter raises only the IssueCountLabel notice, because the label is what the view
        /// shows.
        /// </summary>
        public int IssueCount
        {
            get
            {
                return issueCount;
            }

            set
            {
                issueCount = value;
                OnPropertyChanged(nameof(IssueCountLabel));
            }
        }

        public int TotalUserProjectIssueCount
        {
            get
            {
                return totalUserProjectIssueCount;
            }

            set
            {
                totalUserProjectIssueCount = value;
                OnPropertyChanged(nameof(IssueCountLabel));
            }
        }

        /// <summary>
        /// Page size for issue requests. It defaults to 100 and can be overridden by the app
        /// setting read in the constructor.
        /// </summary>
        public int IssuesActualPageTake { get; set; } = 100;

        /// <summary>
        /// Advanced by one page size on each "load more", starting from the value set by
        /// LoadIssuesFirstPage.
        /// </summary>
        public int IssuesActualSkip { get; set; }

        /// <summary>
        /// Builds the count text from the counters and flags. For example, a total of 0 without
        /// filtering gives the no-issues text. A total of 250 with a page size of 100 and 100
        /// loaded gives "Showing 100 of 250" plus the issues word. A total of 40 unfiltered gives
        /// "40" plus the issues word, and filtering switches the word to results.
        /// </summary>
        public string IssueCountLabel
        {
            get
            {
                // Most common message
                if (totalUserProjectIssueCount == 0 && !filteringOn)
                {
                    return Resources.No_Issues;
                }

                // Show "Showing x of y issues"
                bool partialIssuesLoaded = totalUserProjectIssueCount > IssuesActualPageTake;
                // A list limited to issues inside the section box counts as partial, so the label
                // shows "x of y".
                bool onlyClippedIssuesLoaded = CanSeeFilterIssuesBaseOnClipping && FilterIssueListOnSectioning;
                bool showingText = issueClippedOrSelected || filteringOn || partialIssuesLoaded || onlyClippedIssuesLoaded;

                string showing = showingText ? $"{Resources.Showing} " : "";
                string issuesOrResults = filteringOn == false ? Resources.Issues : Resources.Results;
                string amountText = (issueClippedOrSelected || partialIssuesLoaded || onlyClippedIssuesLoaded) ? $"{issueCount} {Resources.of} {totalUserProjectIssueCount}" : $"{totalUserProjectIssueCount}";
                return $"{showing}{amountText} {issuesOrResults}";
            }
        }

        public JalsaBexApiClient ApiClient { get; }

        public IModelInformationProvider ModelInformationProvider { get; }

        public IFeatureFlagsCache FeatureFlagsCache { get; }

        public IVisibleClashSpheres VisibleClashSpheres { get; set; }

        /// <summary>
        /// Backed by the user provider, so every holder of that provider shares the same user. The
        /// private setter also rebuilds the display name as first and last name.
        /// </summary>
        public UserApiModel CurrentUser
        {
            get
            {
                return currentUserProvider.GetCurrentUserModel();
            }

            private set
            {
                currentUserProvider.SetCurrentUserModel(value);
                OnPropertyChanged(nameof(CurrentUser));

                if (value != null)
                {
                    UserDisplayName = value.FirstName + " " + value.LastName;
                }
                else
                {
                    UserDisplayName = null;
                }
            }
        }

        /// <summary>
        /// Needs overlay support in the host, the billboard display setting and view permission. It
        /// is computed, so permission and settings changes raise its notice explicitly.
        /// </summary>
        public bool CanSeeFilterIssuesBaseOnClipping
        {
            get
            {
                bool enableClippingBasedFilterIssues = CurrentUser?.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres ?? false;
                return AddinReference.SupportedFeatures.IsSupported(AddinFeature.PinpointOverlays) && enableClippingBasedFilterIssues && CanViewIssue;
            }
        }

        public bool FilterIssueListOnSectioning
        {
            get
            {
                return CurrentUser?.UserAddinSettings?.FilterIssueListOnSectioning ?? false;
            }

            // Does nothing when the user has no settings object. Otherwise it stores the value,
            // recomputes the panel dimensions and saves without waiting. A save failure is handled
            // inside SaveUserAddinSetting by logging out.
            set
            {
                if (CurrentUser.UserAddinSettings == null)
                {
                    return;
                }

                CurrentUser.UserAddinSettings.FilterIssueListOnSectioning = value;
                ChangeUIDimensions();
                OnPropertyChanged(nameof(FilterIssueListOnSectioning));
                _ = SaveUserAddinSetting();
            }
        }

        public bool KeepSectioningWhenFilteringIssues
        {
            get
            {
                return CurrentUser?.UserAddinSettings?.KeepSectioningWhenFilteringIssues ?? false;
            }

            // Same pattern as FilterIssueListOnSectioning, but the panel dimensions are not
            // recomputed.
            set
            {
                if (CurrentUser.UserAddinSettings == null)
                {
                    return;
                }

                CurrentUser.UserAddinSettings.KeepSectioningWhenFilteringIssues = value;
                OnPropertyChanged(nameof(KeepSectioningWhenFilteringIssues));
                _ = SaveUserAddinSetting();
            }
        }

        public bool DisplayFilter
        {
            get
            {
                return displayFilter;
            }

            set
            {
                displayFilter = value;
                OnPropertyChanged(nameof(DisplayFilter));
            }
        }

        public bool FilteringOn
        {
            get
            {
                return filteringOn;
            }

            set
            {
                filteringOn = value;
                OnPropertyChanged(nameof(FilteringOn));
            }
        }

        /// <summary>
        /// Also raises Loading, so the busy state and the Loading-gated commands follow it.
        /// </summary>
        public bool IsExecutingCommand
        {
            get
            {
                return executingCommand;
            }

            set
            {
                executingCommand = value;
                OnPropertyChanged(nameof(IsExecutingCommand));
                OnPropertyChanged(nameof(Loading));
            }
        }

        public double BackgroundImageHeight
        {
            get { return backgroundImageHeight; }
            set
            {
                backgroundImageHeight = value;
                OnPropertyChanged(nameof(BackgroundImageHeight));
            }
        }

        public double ActionsMenuMarginBottom
        {
            get { return actionsMenuMarginBottom; }
            set
            {
                actionsMenuMarginBottom = value;
                OnPropertyChanged(nameof(ActionsMenuMarginBottom));
            }
        }

        /// <summary>
        /// Also raises LoadMoreItemsAvailable, which is computed from this flag.
        /// </summary>
        public bool AllItemsLoaded
        {
            get
            {
                return allItemsLoaded;
            }

            set
            {
                allItemsLoaded = value;
                OnPropertyChanged(nameof(AllItemsLoaded));
                OnPropertyChanged(nameof(LoadMoreItemsAvailable));
            }
        }

        public bool SelectingPinpoints
        {
            get
            {
                return selectingOverlays;
            }

            set
            {
                selectingOverlays = value;
                OnPropertyChanged(nameof(SelectingPinpoints));
                OnPropertyChanged(nameof(LoadMoreItemsAvailable));
            }
        }

        /// <summary>
        /// The "load more" option is hidden while pinpoint selection is active, even if more issues
        /// remain on the server.
        /// </summary>
        public bool LoadMoreItemsAvailable
        {
            get
            {
                return !AllItemsLoaded && !SelectingPinpoints;
            }
        }

        public bool IssueListFilterPanelVisible
        {
            get
            {
                return issueListFilterPanelVisible;
            }

            set
            {
                issueListFilterPanelVisible = value;
                OnPropertyChanged(nameof(IssueListFilterPanelVisible));
            }
        }

        /// <summary>
        /// These commands are assigned by the host after construction and passed to each issue view
        /// model in FillIssueList.
        /// </summary>
        public EditIssueCommand EditIssueCommand { get; set; }

        public OpenIssueOnWebCommand OpenIssueOnWebCommand { get; set; }

        public ArchiveIssueCommand ArchiveIssueCommand { get; set; }
        
        public BulkArchiveIssueCommand BulkArchiveIssueCommand { get; set; }

        public MultiEditIssuesCommand MultiEditSelectedIssuesCommand { get; set; }

        public ICommand ToggleIssuesSelectionCommand { get; set; }

        public ICommand DeselectAllIssuesCommand { get; }

        public ICommand ViewInModelCommand { get; set; }

        public ICommand RefreshFilterCommand { get; }

        public ICommand ResetFilterCommand { get; }

        public ICommand HideSavedElementsCommand { get; set; }

        public ICommand ShowClashPinpointCommand { get; set; }

        public ICommand HideClashPinpointCommand { get; set; }

        public ICommand ShowClashSphereCommand { get; set; }

        public ICommand HideClashSphereCommand { get; set; }

        public ICommand ShowAllClashSpheresCommand { get; set; }

        public ICommand HideAllClashSpheresCommand { get; set; }

        public ICommand ShowAllClashPinpointsCommand { get; set; }

        public ICommand ShowAllViewPinpointsCommand { get; set; }

        public ICommand HideAllClashPinpointsCommand { get; set; }

        public ICommand CreateClashPinpointsClippingBoxCommand { get; set; }

        public ICommand HideAllViewPinpointsCommand { get; set; }

        public ICommand LoadMoreIssuesCommand { get; }
        
        public ICommand IsolateElementsCommand { get; set; }

        public ICommand AddManualLocationToIssueCommand { get; set; }

        public AppendActiveViewpointToIssueCommand AppendActiveViewpointToIssueCommand { get; set; }

        public UpdateActiveViewpointCommand UpdateActiveViewpointCommand { get; set; }

        public ICommand LogoutCommand { get; }

        public ICommand OpenSettingsCommand { get; }

        public ICommand OpenClashesToIssuesCommand { get; set; }

        public FilterOptionsViewModel FilterOptions { get; set; }

        public ICollectionView ViewIssues { get; }

        /// <summary>
        /// A deferred query, evaluated again on every enumeration. It reflects each issue's current
        /// IsVisible, and because of that the bulk methods walk it several times.
        /// </summary>
        private IEnumerable<IssueViewModel> VisibleIssues => Issues.Where(i => i.IsVisible);

        public string LoadingText
        {
            get
            {
                return loadingText;
            }

            set
            {
                loadingText = value;
                OnPropertyChanged(nameof(LoadingText));
            }
        }

        public bool HubsLoading
        {
            get
            {
                return hubsLoading;
            }

            set
            {
                hubsLoading = value;
                OnPropertyChanged(nameof(HubsLoading));
            }
        }

        public bool IssuesLoading
        {
            get
            {
                return issuesLoading;
            }

            set
            {
                issuesLoading = value;
                OnPropertyChanged(nameof(IssuesLoading));
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Combines projects, issues, project settings and command execution. Hub loading is
        /// excluded.
        /// </summary>
        public bool Loading
        {
            get
            {
                return ProjectsLoading || IssuesLoading || ProjectSettingsLoading || IsExecutingCommand;
            }
        }

        public IssueDetailsViewModel IssueDetailsViewModel { get; set; }

        public ICollectionView OrderedHubs { get; }

        public bool ProjectsLoading
        {
            get
            {
                return projectsLoading;
            }

            set
            {
                projectsLoading = value;
                OnPropertyChanged(nameof(ProjectsLoading));
                OnPropertyChanged(nameof(Loading));
            }
        }

        public bool ProjectSettingsLoading
        {
            get
            {
                return projectSettingsLoading;
            }

            set
            {
                projectSettingsLoading = value;
                OnPropertyChanged(nameof(ProjectSettingsLoading));
                OnPropertyChanged(nameof(Loading));
            }
        }

        public ProjectDetailModel Project { get; set; }

        public ICollectionView OrderedProjects { get; }

        /// <summary>
        /// The setter starts SetSelectedHub without awaiting it. The getter returns the field,
        /// which changes only once modeless windows have closed.
        /// </summary>
        public HubDetail SelectedHub
        {
            get => selectedHub;
            set => _ = SetSelectedHub(value);
        }

        /// <summary>
        /// Switches the hub. It closes modeless windows, moves the API base URL, either enters the
        /// tenant-restricted state or resolves the user for the new hub, and resets the project,
        /// permissions and user before reloading projects. The finally block always re-announces
        /// SelectedHub so the selector shows the real current hub.
        /// </summary>
        public async Task SetSelectedHub(HubDetail hub)
        {
            try
            {
                // Going through the property deselects every visible issue before the hub changes.
                AreAllIssuesSelected = false;
                Projects.Clear();

                // When a modeless window refuses to close, the change is abandoned and the notice
                // makes the bound selector revert to the previous hub.
                if (!windowManager.CloseModelessJalsaBexWindows())
                {
                    OnPropertyChanged(nameof(SelectedHub));
                    return;
                }

                var previousSelection = selectedHub;
                selectedHub = hub;

                // The base URL must follow the hub before any hub-scoped call, because a hub can
                // carry its own regional API URL.
                UpdateApiClientBaseUrl();

                // A sign-in started for the previous hub must not complete against the new one.
                CancelTenantSignIn();

                if (hub != null && hub.IsUserEntraIdSsoRestricted)
                {
                    EnterEntraSsoRestrictedState(hub);
                    return;
                }

                IsEntraSsoRestricted = false;

                UserApiModel targetHubUserModel;
                try
                {
                    // An incomplete profile restores the previous hub and its URL, then shows a
                    // warning. An expired subscription clears the hub, projects and issues, then
                    // rethrows to the outer catch, which shows the error dialog.
                    targetHubUserModel = await GetUserModelForTargetHub(hub);
                }
                catch (IncompleteUserProfileException incompleteUserProfileException)
                {
                    selectedHub = previousSelection;
                    UpdateApiClientBaseUrl();
                    DisplayCompleteProfileWarning(incompleteUserProfileException);
                    return;
                }
                catch (ApiExpiredSubscriptionException)
                {
                    selectedHub = null;
                    UpdateApiClientBaseUrl();
                    Projects.Clear();
                    Issues.Clear();
                    throw;
                }

                // The provider gets the new hub only after the user was resolved, so the failure
                // paths above leave the provider on the old hub.
                currentProjectAndHubProvider.SetSelectedHub(hub);

                selectedProject = null;
                currentProjectAndHubProvider.SetSelectedProject(null);

                // Permissions are reset to allowed until a project is chosen and its real
                // permissions are loaded.
                CanViewIssue = true;
                CanCreateIssue = true;
                CanEditIssue = true;
                CanArchiveIssue = true;
                CanEditOrArchiveIssue = true;
                SetActiveUser(targetHubUserModel);

                OnPropertyChanged(nameof(IsAccessRestricted));

                // Credential migration runs only when a user was resolved, which means the hub is
                // not null.
                if (targetHubUserModel != null)
                {
                    currentUserProvider.SetCurrentUserModel(targetHubUserModel);
                    MigrateLegacyScheduledPublishCredentials();
                }

                // Started without awaiting. ReloadProjects reports its own errors and manages
                // ProjectsLoading.
                ReloadProjects();
            }
            catch (Exception e)
            {
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, e, Dispatcher);
            }
            finally
            {
                OnPropertyChanged(nameof(SelectedHub));
            }
        }

        /// <summary>
        /// A missing hub or an empty regional URL restores the client's default base URL. Otherwise
        /// the client targets the hub's region.
        /// </summary>
        private void UpdateApiClientBaseUrl()
        {
            if (string.IsNullOrEmpty(selectedHub?.RegionSummary.ApiRegionalUrl))
            {
                ApiClient.ResetBaseUrl();
                return;
            }

            ApiClient.UpdateBaseUrl(selectedHub.RegionSummary.ApiRegionalUrl);
        }

        /// <summary>
        /// Clears project and issue state without loading anything. Permissions are reset to
        /// allowed so IsAccessRestricted stays false, which lets the tenant-restricted message show
        /// instead of the access-denied one.
        /// </summary>
        private void EnterEntraSsoRestrictedState(HubDetail hub)
        {
            selectedProject = null;
            currentProjectAndHubProvider.SetSelectedProject(null);

            Issues.Clear();
            IssueDetailsViewModel = null;
            IssueListFilterPanelVisible = false;
            FilteringOn = false;
            DisplayFilter = false;
            IssueCount = 0;
            TotalUserProjectIssueCount = 0;
            AllItemsLoaded = true;

            CanViewIssue = true;
            CanCreateIssue = true;
            CanEditIssue = true;
            CanArchiveIssue = true;
            CanEditOrArchiveIssue = true;

            // The domain goes through its property so the message rebinds. The id is kept only for
            // the sign-in call.
            RestrictedTenantDomain = hub.RestrictedTenantDomain;
            restrictedTenantId = hub.RestrictedTenantId;

            IsEntraSsoRestricted = true;

            OnPropertyChanged(nameof(SelectedProject));
            OnPropertyChanged(nameof(IsAccessRestricted));
        }

        /// <summary>
        /// Safe to call repeatedly. With no sign-in in flight it returns at once.
        /// </summary>
        private void CancelTenantSignIn()
        {
            if (tenantSignInCts == null)
            {
                return;
            }

            tenantSignInCts.Cancel();
            tenantSignInCts.Dispose();
            tenantSignInCts = null;
        }

        /// <summary>
        /// Runs a tenant sign-in for the restricted hub. If it succeeds, the hub list is fetched
        /// again, and once the hub is no longer restricted the hub is reselected through the full
        /// hub-switch path.
        /// </summary>
        private async Task ExecuteSignInWithMicrosoftAsync()
        {
            if (selectedHub == null || !IsEntraSsoRestricted)
            {
                return;
            }

            // When the login service already has a sign-in running, the call goes to it without a
            // token, and the method returns without refreshing hubs.
            if (entraTenantLoginService.IsSignInInProgress)
            {
                await entraTenantLoginService.SignInAsync(restrictedTenantId, CancellationToken.None);
                return;
            }

            CancelTenantSignIn();
            tenantSignInCts = new CancellationTokenSource();
            var cancellationToken = tenantSignInCts.Token;
            // The hub id is captured so the refreshed list is matched against the hub the sign-in
            // was started for, even if the selection changes meanwhile.
            var hubId = selectedHub.Id;

            IsTenantSignInInProgress = true;

            try
            {
                var signInSucceeded = await entraTenantLoginService.SignInAsync(restrictedTenantId, cancellationToken);

                // A failed, cancelled or superseded sign-in leaves the restricted state as it is.
                if (!signInSucceeded || cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var refreshedHubs = (await ApiClient.GetHubList()).ToList();
                var refreshedSelectedHub = refreshedHubs.FirstOrDefault(h => h.Id == hubId);

                // Checked again after the hub request, because a hub switch during that await
                // cancels this attempt.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // The restricted state is left only when the server no longer marks the hub as
                // restricted. Otherwise the panel stays as it is.
                if (refreshedSelectedHub != null && !refreshedSelectedHub.IsUserEntraIdSsoRestricted)
                {
                    await ExitEntraSsoRestrictedState(refreshedHubs, refreshedSelectedHub.Id);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled (the user resolved SSO silently, or switched hubs) — nothing to report.
            }
            catch (Exception e)
            {
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, e, Dispatcher);
            }
            finally
            {
                IsTenantSignInInProgress = false;
            }
        }

        /// <summary>
        /// Clears the hub field first so that reselecting the same hub runs the full SetSelectedHub
        /// path, and announces the cleared value. The hub object is then looked up again from the
        /// synced collection.
        /// </summary>
        private async Task ExitEntraSsoRestrictedState(IEnumerable<HubDetail> refreshedHubs, string selectedHubId)
        {
            IsEntraSsoRestricted = false;
            selectedHub = null;
            OnPropertyChanged(nameof(SelectedHub));

            SyncHubsInPlace(refreshedHubs);
            OrderedHubs.Refresh();

            var refreshedSelectedHub = Hubs.FirstOrDefault(h => h.Id == selectedHubId);

            await SetSelectedHub(refreshedSelectedHub);
        }

        /// <summary>
        /// Updates existing hubs by id and adds new ones. Hubs missing from the refreshed list stay
        /// in the collection, and fields other than the four copied here keep their old values.
        /// </summary>
        private void SyncHubsInPlace(IEnumerable<HubDetail> refreshedHubs)
        {
            // CollectionView holds a live sort-refresh reference to the hub collection (OrderedHubs),
            // so replacing the collection would break its synchronization — always sync in place instead.
            foreach (var refreshedHub in refreshedHubs)
            {
                var hub = Hubs.FirstOrDefault(h => h.Id == refreshedHub.Id);

                if (hub == null)
                {
                    Hubs.Add(refreshedHub);
                    continue;
                }

                hub.Name = refreshedHub.Name;
                hub.IsUserEntraIdSsoRestricted = refreshedHub.IsUserEntraIdSsoRestricted;
                hub.RestrictedTenantId = refreshedHub.RestrictedTenantId;
                hub.RestrictedTenantDomain = refreshedHub.RestrictedTenantDomain;
            }
        }

        /// <summary>
        /// A change also re-raises the two computed properties that read this flag.
        /// </summary>
        public bool CanViewIssue
        {
            get
            {
                return canViewIssue;
            }

            set
            {
                if (canViewIssue != value)
                {
                    canViewIssue = value;
                    OnPropertyChanged(nameof(CanViewIssue));
                    OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
                    OnPropertyChanged(nameof(IsAccessRestricted));
                }
            }
        }

        public bool CanCreateIssue
        {
            get
            {
                return canCreateIssue;
            }

            set
            {
                if (canCreateIssue != value)
                {
                    canCreateIssue = value;
                    OnPropertyChanged(nameof(CanCreateIssue));
                }
            }
        }

        /// <summary>
        /// A change also updates the grid button text between edit and view-only.
        /// </summary>
        public bool CanEditIssue
        {
            get
            {
                return canEditIssue;
            }

            set
            {
                if (canEditIssue != value)
                {
                    canEditIssue = value;
                    OnPropertyChanged(nameof(CanEditIssue));
                    OnPropertyChanged(nameof(ViewEditButtonText));
                }
            }
        }

        public string ViewEditButtonText
        {
            get 
            {
                return !CanEditIssue ? Resources.IssueListGrid_Button_ViewOnly : Resources.IssueListGrid_Button_Edit;
            }
        }

        public bool CanEditOrArchiveIssue
        {
            get
            {
                return canEditOrArchiveIssue;
            }

            set
            {
                if (canEditOrArchiveIssue != value)
                {
                    canEditOrArchiveIssue = value;
                    OnPropertyChanged(nameof(CanEditOrArchiveIssue));
                }
            }
        }

        public bool CanArchiveIssue
        {
            get
            {
                return canArchiveIssue;
            }

            set
            {
                if (canArchiveIssue != value)
                {
                    canArchiveIssue = value;
                    OnPropertyChanged(nameof(CanArchiveIssue));
                }
            }
        }

        /// <summary>
        /// Like SelectedHub, the change is abandoned when modeless windows stay open. Otherwise the
        /// field and provider are updated and LoadProjectAndIssues starts without being awaited.
        /// Assigning null also starts that load.
        /// </summary>
        public ProjectSummary SelectedProject
        {
            get => selectedProject;
            set
            {
                if (!windowManager.CloseModelessJalsaBexWindows())
                {
                    OnPropertyChanged(nameof(SelectedProject));
                    return;
                }

                selectedProject = value;
                currentProjectAndHubProvider.SetSelectedProject(value);

                LoadProjectAndIssues();

                OnPropertyChanged(nameof(SelectedProject));
            }
        }

        public AddinReferenceBase AddinReference { get; }

        /// <summary>
        /// When nothing is selected yet, the getter selects the first registered add-button command
        /// through the setter, so the text notice is raised.
        /// </summary>
        public ApplicationCommand SelectedSplitButtonCommand
        {
            get
            {
                if (selectedSplitButtonCommand == null && AddButtonCommands.Any())
                    SelectedSplitButtonCommand = AddButtonCommands.First();

                return selectedSplitButtonCommand;
            }
            set
            {
                selectedSplitButtonCommand = value;
                OnPropertyChanged(nameof(SelectedSplitButtonCommand));
                OnPropertyChanged(nameof(SelectedSplitButtonCommandText));
            }
        }

        /// <summary>
        /// Reads the field directly, with no fallback to the first registered command.
        /// </summary>
        public string SelectedSplitButtonCommandText => selectedSplitButtonCommand.Text;

        public string UserDisplayName
        {
            get
            {
                return userDisplayName;
            }

            set
            {
                userDisplayName = value;
                OnPropertyChanged(nameof(UserDisplayName));
            }
        }

        public UpdateInformationViewModel UpdateInformation
        {
            get
            {
                return updateInformation;
            }

            private set
            {
                updateInformation = value;
                OnPropertyChanged(nameof(UpdateInformation));
            }
        }

        public bool AreClashSpheresDisabled
        {
            get { return !AddinReference.SupportedFeatures.IsSupported(AddinFeature.ClashSpheres); }
        }

        public bool ArePinpointsOverlaysEnabled
        {
            get { return AddinReference.SupportedFeatures.IsSupported(AddinFeature.PinpointOverlays); }
        }

        /// <summary>
        /// Saves the current user's settings for the hub. Any failure is passed to TryLogout, which
        /// logs out and shows the error.
        /// </summary>
        private async Task SaveUserAddinSetting()
        {
            try
            {
                await ApiClient.SaveUserAddinSettings(apiContextFactory.CreateHubApiContext(), CurrentUser.UserAddinSettings).ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                await TryLogout(exception);
            }
        }

        /// <summary>
        /// Resets filters, selection and issues for a newly chosen project, reloads feature flags
        /// and permissions, then loads details and the first issue page. Forbidden responses switch
        /// to restricted access, and other failures log out.
        /// </summary>
        private async Task LoadProjectAndIssues()
        {
            try
            {
                AreAllIssuesSelected = false;
                FilteringOn = false;
                DisplayFilter = false;
                isProjectFirstLoadAfterSelection = true;

                // Clear Project when switching projects, this is important so project settings stay consistent
                // with the project info in case the follow up calls to retrieve the project data fail.
                Project = null;

                // Reload feature flags when new project is selected
                if (selectedHub != null && SelectedProject != null)
                    await FeatureFlagsCache.Reload();

                // Extract the title of the application's main window
                var appNameAndVersion = Process.GetCurrentProcess().MainWindowTitle;

                // Update the property that manages featureflags unlinkeddissues
                FilterOptions.IsUnlinkedIssueFeatureEnabled =
                    FeatureFlagsCache.IsFeatureEnabled(UNLINKED_ISSUE_FLAG_KEY) && appNameAndVersion.Contains("Navisworks Manage");

                // Filters, sort and labels are reset before any data loads, so choices made for
                // the previous project are not kept.
                FilterOptions.ResetFilter();
                FilterOptions.ResetSortInfo();
                FilterOptions.ResetLabels();
                Issues.Clear();
                IssueDetailsViewModel = null;

                // Permissions are loaded before the details. When viewing is denied, the
                // restricted state is applied and nothing else is requested.
                await permissionService.LoadForSelectedProjectAsync();

                if (!permissionService.CanViewIssue())
                {
                    ApplyRestrictedAccess();
                    return;
                }

                await LoadProjectDetailsTask();

                // The cached permission flags are taken from the service only after the details
                // load. Edit-or-archive is true when either is allowed.
                CanViewIssue = permissionService.CanViewIssue();
                CanCreateIssue = permissionService.CanCreateIssue();
                CanEditIssue = permissionService.CanEditIssue();
                CanArchiveIssue = permissionService.CanArchiveIssue();
                CanEditOrArchiveIssue = CanEditIssue || CanArchiveIssue;

                OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
                OnPropertyChanged(nameof(IsAccessRestricted));

                // The sphere cache is loaded from the saved model and then emptied of every key,
                // so no spheres from the previous selection remain.
                await VisibleClashSpheres.LoadSphereCacheFromSavedModel().ConfigureAwait(true);

                // Refresh clash spheres on project selection.
                // This is required as the cache stores the plugin state across selections of projects/hubs
                VisibleClashSpheres.DeleteSpheres(VisibleClashSpheres.GetAllKeys());

                // Marks this as the first load, so LoadIssues may draw pinpoints. The load is not
                // awaited.
                LoadIssuesFirstPage(isFirstIssueLoad: true);
            }
            catch (ApiRequestForbiddenException)
            {
                ApplyRestrictedAccess();
            }
            catch (Exception exception)
            {
                await TryLogout(exception);
            }
        }

        /// <summary>
        /// Denies every issue action and clears the list and counts. ProjectSettingsLoading is also
        /// reset here because this can run in place of a details load.
        /// </summary>
        private void ApplyRestrictedAccess()
        {
            CanViewIssue = false;
            CanCreateIssue = false;
            CanEditIssue = false;
            CanArchiveIssue = false;
            CanEditOrArchiveIssue = false;
            Issues.Clear();
            IssueCount = 0;
            TotalUserProjectIssueCount = 0;
            IssueListFilterPanelVisible = false;
            DisplayFilter = false;
            ProjectSettingsLoading = false;
            OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
            OnPropertyChanged(nameof(IsAccessRestricted));
        }

        /// <summary>
        /// Logs out first, then shows the original error. When logout fails for connectivity, that
        /// failure is shown instead, without the dispatcher argument.
        /// </summary>
        private async Task TryLogout(Exception exception)
        {
            try
            {
                await sessionManager.Logout().ConfigureAwait(true);
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, exception, Dispatcher);
            }
            catch (ConnectivityFailureException e)
            {
                // We were unable to logout due to a connectivity issue, so we just exit.
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, e);
            }
        }

        /// <summary>
        /// Wraps the details load for callers that do not await it. A forbidden response becomes
        /// restricted access, and any other error logs out.
        /// </summary>
        private async Task LoadProjectDetails()
        {
            try
            {
                await LoadProjectDetailsTask();
            }
            catch (ApiRequestForbiddenException)
            {
                ApplyRestrictedAccess();
            }
            catch (Exception exception)
            {
                await TryLogout(exception);
            }
        }

        /// <summary>
        /// Loads the project detail and fills the option lists from it. Project must be set first
        /// because each loader reads Project.ProjectDetail. FillIssueList later resolves priority
        /// and type against these lists. The finally block clears the loading flag and the
        /// selection count even on early return or failure.
        /// </summary>
        private async Task LoadProjectDetailsTask()
        {
            try
            {
                ProjectSettingsLoading = true;

                if (selectedProject == null)
                    return;

                var projectDetail = await GetProjectDetailsAsync();

                Project = new ProjectDetailModel(projectDetail);

                LoadProjectPriorities();
                LoadAllowedProjectStatus();
                await LoadAllProjectStatuses();
                LoadProjectTypes();
                LoadProjectZones();
                LoadProjectPhases();
                LoadProjectDisciplines();
                LoadProjectTeams();
                LoadProjectIssuesGroups();
                LoadProjectAttributeFilters();
                LoadSortByList();
                LoadLabels();

                // The continuation runs however LoadProjectUsers ends. LoadProjectUsers reports
                // its own errors. First expects the current user to be among the project users,
                // whose role then becomes the project's role.
                await LoadProjectUsers().ContinueWith(
                    task =>
                    {
                        if (CurrentUser == null || selectedProject == null) return;

                        selectedProject.ProjectUser = ProjectUsers.First(pu => pu.User.Id == CurrentUser.Id);
                        selectedProject.Role = (HubProjectRole)selectedProject.ProjectUser.Role;
                    });

                // Details are published to the provider only after the option lists and users are
                // in place.
                currentProjectAndHubProvider.SetSelectedProjectDetails(Project);

                await LoadProjectUserTemplates().ConfigureAwait(true);

                // Applies the user's default filter template once, on the first details load after
                // a project is chosen.
                if (isProjectFirstLoadAfterSelection)
                {
                    isProjectFirstLoadAfterSelection = false;
                    FillDefaultTemplateOnFirstProjectLoadAfterSelection();
                }
            }
            finally
            {
                ProjectSettingsLoading = false;
                SelectedIssuesCount = 0;
            }
        }

        private void FillDefaultTemplateOnFirstProjectLoadAfterSelection()
        {
            if (SelectedProject?.ProjectUser?.DefaultIssueFilterTemplateId.HasValue == true)
            {
                FilterOptions.FillDefaultTemplate(SelectedProject.ProjectUser.DefaultIssueFilterTemplateId.Value);
            }
        }

        private void LoadSortByList()
        {
            FilterOptions.InitializeSortElements(Project?.ProjectDetail?.ProjectSystemAttributeNames);
        }

        private void LoadLabels()
        {
            FilterOptions.SetLabels(Project?.ProjectDetail?.ProjectSystemAttributeNames);
        }

        private void LoadProjectPriorities()
        {
            ProjectPriorities.Clear();
            ProjectPriorities.AddRange(Project.ProjectDetail.Priorities);
            AssignNewValuesToFilter(ProjectPriorities, FilterOptions.ProjectPriority, FilterOptions.SelectedPriority);
        }

        private void LoadAllowedProjectStatus()
        {
            ProjectStatus.Clear();
            ProjectStatus.AddRange(Project.ProjectDetail.Statuses.OrderBy(x => x.Name));
        }

        private async Task LoadAllProjectStatuses()
        {
            var projectApiContext = apiContextFactory.CreateProjectApiContext();
            var allStatuses = await ApiClient.GetAllProjectStatuses(projectApiContext);
            AllProjectStatuses.Clear();
            AllProjectStatuses.AddRange(allStatuses);
            AssignNewValuesToFilter(AllProjectStatuses, FilterOptions.ProjectStatus, FilterOptions.SelectedStatus);
        }

        private void LoadProjectTypes()
        {
            ProjectTypes.Clear();
            ProjectTypes.AddRange(Project.ProjectDetail.Types.OrderBy(x => x.Name));
            AssignNewValuesToFilter(ProjectTypes, FilterOptions.ProjectType, FilterOptions.SelectedType);
        }

        private void LoadProjectZones()
        {
            ProjectZones.Clear();
            ProjectZones.AddRange(Project.ProjectDetail.Zones.OrderBy(x => x.Name));
            AssignNewValuesToFilter(ProjectZones, FilterOptions.ProjectZones, FilterOptions.SelectedZone);
        }

        private void LoadProjectPhases()
        {
            ProjectPhases.Clear();
            ProjectPhases.AddRange(Project.ProjectDetail.Phases.OrderBy(x => x.Name));
            AssignNewValuesToFilter(ProjectPhases, FilterOptions.ProjectPhases, FilterOptions.SelectedPhase);
        }

        private void LoadProjectDisciplines()
        {
            ProjectDisciplines.Clear();
            ProjectDisciplines.AddRange(Project.ProjectDetail.Disciplines.OrderBy(x => x.Name));
            AssignNewValuesToFilter(ProjectDisciplines, FilterOptions.ProjectDisciplines, FilterOptions.SelectedDisciplines);
        }

        private void LoadProjectTeams()
        {
            ProjectTeams.Clear();
            ProjectTeams.AddRange(Project.ProjectDetail.Teams.OrderBy(x => x.Name));
            AssignNewValuesToFilter(ProjectTeams, FilterOptions.ProjectTeams, FilterOptions.SelectedTeams);
        }

        private void LoadProjectAttributeFilters()
        {
            this.ProjectAttributes.Clear();
            this.ProjectAttributes.AddRange(this.Project.ProjectDetail.ProjectCustomAttributes);
            AssignNewValuesToFilter(this.ProjectAttributes, this.FilterOptions.ProjectAttributeFilterViewModels);
        }

        /// <summary>
        /// Rebuilds the attribute filter list while keeping an existing view model for any
        /// attribute id that is still present, so values already entered survive a reload. For
        /// example, old {1, 2} and new {2, 3} keep the view model for 2, create a new one for 3 and
        /// drop 1.
        /// </summary>
        private static void AssignNewValuesToFilter(ObservableCollection<ProjectAttributeDetail> newValues, ObservableCollection<ProjectAttributeBaseViewModel> filterItemsSource)
        {
            var newViewModels = ProjectAttributeFactory.GenerateProjectAttributeFilterViewModels(newValues);

            for (int i = 0; i < newViewModels.Count; i++)
            {
                var newAttributeWithOldValues = filterItemsSource.FirstOrDefault(z => z.ProjectAttribute.Id == newViewModels[i].ProjectAttribute.Id);

                if (newAttributeWithOldValues != null)
                {
                    newViewModels[i] = newAttributeWithOldValues;
                }
            }

            filterItemsSource.Clear();
            filterItemsSource.AddRange(newViewModels);
        }

        /// <summary>
        /// Replaces the options and keeps only previously selected items whose id still exists. For
        /// example, selected {2, 5} with new values {1, 2, 3} leaves {2}, taken as the new
        /// instance.
        /// </summary>
        private static void AssignNewValuesToFilter<T>(ObservableCollection<T> newValues, ObservableCollection<T> filterItemsSource, ObservableCollection<T> filterSelectedItems) where T : NamedItemId
        {
            var previouslySelectedValues = filterSelectedItems.ToList();

            filterSelectedItems.Clear();
            filterItemsSource.Clear();
            filterItemsSource.AddRange(newValues);

            filterSelectedItems.AddRange(newValues.Where(newVal => previouslySelectedValues.Any(selectedVal => selectedVal.Id == newVal.Id)));
        }

        /// <summary>
        /// Sorts the project detail's group list in place, then keeps selections by value equality
        /// rather than by id.
        /// </summary>
        private void LoadProjectIssuesGroups()
        {
            var previouslySelectedValues = FilterOptions.SelectedGroup.ToList();

            Project.ProjectDetail.IssuesGroups.Sort();

            FilterOptions.SelectedGroup.Clear();
            FilterOptions.ProjectIssuesGroups.Clear();
            FilterOptions.ProjectIssuesGroups.AddRange(Project.ProjectDetail.IssuesGroups);

            FilterOptions.SelectedGroup.AddRange(Project.ProjectDetail.IssuesGroups.Where(newVal => previouslySelectedValues.Any(selectedVal => selectedVal == newVal)));
        }

        /// <summary>
        /// Author and assignee selections survive by user id. Errors are reported instead of
        /// thrown, so the continuation in LoadProjectDetailsTask still runs.
        /// </summary>
        private async Task LoadProjectUsers()
        {
            try
            {
                var previouslySelectedAuthors = FilterOptions.SelectedAuthor.ToList();
                var previouslySelectedAssignedTo = FilterOptions.SelectedAssignedTo.ToList();
                FilterOptions.SelectedAuthor.Clear();
                FilterOptions.SelectedAssignedTo.Clear();
                FilterOptions.ProjectUsers.Clear();
                if (SelectedProject != null)
                {
                    ProjectUsers = await GetProjectUsersAsync().ConfigureAwait(true);
                    FilterOptions.ProjectUsers.AddRange(ProjectUsers.Select(s => new FrontEndUser(s)));
                }

                FilterOptions.SelectedAuthor.AddRange(FilterOptions.ProjectUsers.Where(newVal => previouslySelectedAuthors.Any(selectedVal => selectedVal.Id == newVal.Id)));
                FilterOptions.SelectedAssignedTo.AddRange(FilterOptions.ProjectUsers.Where(newVal => previouslySelectedAssignedTo.Any(selectedVal => selectedVal.Id == newVal.Id)));
            }
            catch (Exception exception)
            {
                OnAsyncException(new ExceptionEventArgs(exception));
            }
        }

        private async Task<IEnumerable<ProjectUser>> GetProjectUsersAsync()
        {
            var context = new ProjectApiContext(SelectedHub.Id, SelectedProject.Id);

            return (await ApiClient.GetProjectUsersAsync(context)).Select(x => x.ToIProjectUser());
        }

        /// <summary>
        /// Templates are cleared first and refetched only with a project and view permission, then
        /// sorted by name.
        /// </summary>
        private async Task LoadProjectUserTemplates()
        {
            FilterOptions.UserTemplates.Clear();
            try
            {
                if (SelectedProject != null && permissionService.CanViewIssue())
                {
                    var projectContext = new ProjectApiContext(SelectedHub.Id, selectedProject.Id);
                    var templatesDetailsList = await ApiClient.GetAllUserTemplates(projectContext);
                    FilterOptions.UserTemplates.AddRange(templatesDetailsList.Select(template => new UserTemplateModel(template)).OrderBy(x => x.Name));
                }
            }
            catch (ApiException ex) when (ex.Response?.StatusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                // Known bug until R5.0
                // There was never User Templates functionality in Navisworks Manage, which means that the addin can never call for User Templates
                // before logging in the website at least once. That action triggers the Api to create a definition of User templates and once that is
                // created, then the whole collection can be retrieved successfully.
                // To reproduce the knonw bug, use a testing account that has never logged into the website and open a navisworks Manage file with the addin
            }
            catch (Exception exception)
            {
                OnAsyncException(new ExceptionEventArgs(exception));
            }
        }

        /// <summary>
        /// Archives on the server, removes the issue locally and lowers IssueCount. It then
        /// refreshes the list and details through the dispatcher so the list matches the server.
        /// </summary>
        public async Task ArchiveIssue(int issueId)
        {
            if (selectedProject != null)
            {
                var context = new IssueApiContext(selectedHub.Id, selectedProject.Id, issueId);

                await ApiClient.ArchiveIssue(context);

                RemoveIssueFromList(issueId);

                // We refresh the filter command after issue archiving, as the issue list needs to be synchronized with the backend
                Dispatcher.Invoke(() => { RefreshFilterCommand.Execute(null); });
            }
        }

        /// <summary>
        /// Same flow for many issues, followed by clearing the selection. The refresh it starts is
        /// not awaited.
        /// </summary>
        public async Task BulkArchiveIssues(IssuePatchArchiveIssues issuePatchArchiveIssues)
        {
            if (selectedProject != null)
            {
                var context = new ProjectApiContext(selectedHub.Id, selectedProject.Id);

                await ApiClient.BulkArchiveIssues(context, issuePatchArchiveIssues);

                RemoveIssuesFromList(issuePatchArchiveIssues.IssuesIds);

                // We refresh the filter command after issue archiving, as the issue list needs to be synchronized with the backend
                Dispatcher.Invoke(() => { RefreshFilterCommand.Execute(null); });

                AreAllIssuesSelected = false;
                DeselectAllIssuesCommand.Execute(null);
            }
        }

        private void RemoveIssueFromList(int issueId)
        {
            Dispatcher.Invoke(() =>
            {
                var issue = Issues.FirstOrDefault(x => x.Issue.Id == issueId);

                if (issue != null)
                {
                    Issues.Remove(issue);
                    IssueCount--;
                }
            });
        }

        /// <summary>
        /// The matches are copied with ToList before removal so the collection is not changed while
        /// it is being enumerated. Each removal lowers IssueCount by one.
        /// </summary>
        private void RemoveIssuesFromList(IEnumerable<int> issueIds)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (var issue in Issues.Where(vm => issueIds.Contains(vm.Issue.Id)).ToList())
                {
                    Issues.Remove(issue);
                    IssueCount--;
                }
            });
        }

        /// <summary>
        /// Virtual so that a subclass can handle async load errors differently from the
        /// unhandled-error dialog.
        /// </summary>
        protected virtual void OnAsyncException(ExceptionEventArgs e)
        {
            dialogService.DisplayUnhandledException(Resources.Error_Unhandled, e.Exception, Dispatcher);
        }

        /// <summary>
        /// Resolves the command from the container and registers it at the given location.
        /// </summary>
        public void RegisterApplicationCommand<T>(ApplicationCommandLocation commandLocation = ApplicationCommandLocation.AddButton) where T : ApplicationCommand
        {
            RegisterApplicationCommand(IocContainer.Instance.Resolve<T>(), commandLocation);
        }

        /// <summary>
        /// Only the add-button location is handled. Commands for any other location are ignored.
        /// </summary>
        public void RegisterApplicationCommand(ApplicationCommand applicationCommand, ApplicationCommandLocation commandLocation = ApplicationCommandLocation.AddButton)
        {
            if (commandLocation == ApplicationCommandLocation.AddButton)
            {
                AddButtonCommands.Add(applicationCommand);

                // Running any registered command makes it the split button's current choice.
                applicationCommand.Executing += (s, e) =>
                {
                    SelectedSplitButtonCommand = (ApplicationCommand) s;
                };
            }
        }

        /// <summary>
        /// Clears hubs and projects, then fills Hubs in place so OrderedHubs keeps tracking the
        /// same instance. The finally block resets HubsLoading even when the request fails.
        /// </summary>
        public async Task LoadHubs()
        {
            try
            {
                Hubs.Clear();
                Projects.Clear();
                HubsLoading = true;
                var availableHubsList = await ApiClient.GetHubList();
                HubsLoading = false;

                foreach (var hub in availableHubsList)
                {
                    Hubs.Add(hub);
                }

                OnPropertyChanged(nameof(OrderedHubs));
            }
            catch (Exception exception)
            {
                OnAsyncException(new ExceptionEventArgs(exception));
            }
            finally
            {
                HubsLoading = false;
            }
        }

        /// <summary>
        /// Ensure that credentials stored using the old method (under ScheduledPublish category) are migrated to the new category.
        /// </summary>
        private void MigrateLegacyScheduledPublishCredentials()
        {
            // Migration runs only when a credential stored under the scheduled-publish category
            // exists for this environment and user id.
            var environmentId = configurationProvider.ActiveEnvironment.UniqueId;
            var userId = currentUserProvider.CurrentUser.Id.ToString();
            var username = currentUserProvider.CurrentUser.Username;

            var scheduledPublishCredential = CredentialStorage.GetStoredCredentials(CredentialCategory.PublishScheduler, environmentId, userId);

            if (scheduledPublishCredential != null)
            {
                MigrateLegacyCredentials(environmentId, username, scheduledPublishCredential);
            }
        }

        /// <summary>
        /// Saves the cached refresh token twice: under the old credential's storage key, and under
        /// the category, environment and username format.
        /// </summary>
        private void MigrateLegacyCredentials(string environmentId, string username, Credential scheduledPublishCredential)
        {
            // Store refresh token using new storage key
            CredentialStorage.SaveToken(scheduledPublishCredential.StorageKey, credentialCache.RefreshToken, username);

            // Store refresh token using new storage format  
            CredentialStorage.SaveToken(CredentialCategory.PublishScheduler, environmentId, username, credentialCache.RefreshToken);
        }

        /// <summary>
        /// Picks one of three dimension presets. Sectioning on and off apply only when
        /// clipping-based filtering can be seen. Otherwise the no-filter preset is forced.
        /// </summary>
        private void ChangeUIDimensions()
        {
            if (CanSeeFilterIssuesBaseOnClipping)
            {
                if (FilterIssueListOnSectioning)
                {
                    BackgroundImageHeight = UIStateDimensions.FilterIssuesWithSectioning.BackgroundImageHeight;
                    ActionsMenuMarginBottom = UIStateDimensions.FilterIssuesWithSectioning.ActionsMenuMarginBottom;
                }
                else if (!FilterIssueListOnSectioning)
                {
                    BackgroundImageHeight = UIStateDimensions.FilterIssuesWithoutSectioning.BackgroundImageHeight;
                    ActionsMenuMarginBottom = UIStateDimensions.FilterIssuesWithoutSectioning.ActionsMenuMarginBottom;
                }
            }

            else
            {
                //this logic handles the exceptional case in which FilterIssueListOnSectioning is disabled
                //and the checkbox doesn't show due to unsung requirements on the backend's option (feature flags),
                //which could mean that these values can persist erroneously and apply at a later time

                BackgroundImageHeight = UIStateDimensions.NoFilterIssues.BackgroundImageHeight;
                ActionsMenuMarginBottom = UIStateDimensions.NoFilterIssues.ActionsMenuMarginBottom;
            }
        }

        /// <summary>
        /// Clears the project selection and provider, then fills Projects in place and marks
        /// completed projects. Permissions are reset to allowed and the computed sectioning
        /// properties are re-announced before the dimensions are recomputed.
        /// </summary>
        private async Task ReloadProjects()
        {
            try
            {
                Projects.Clear();
                selectedProject = null;
                currentProjectAndHubProvider.SetSelectedProject(null);
                ProjectsLoading = true;
                var availableProjectsList = await GetUserProjectsAsync().ConfigureAwait(true);
                foreach (var project in availableProjectsList)
                {
                    AddCompletedToProjectName(project);
                    Projects.Add(project);
                }

                // Recover permissions after failed loading attempt to Restricted state
                CanViewIssue = true;
                CanCreateIssue = true;
                CanEditIssue = true;
                CanArchiveIssue = true;
                CanEditOrArchiveIssue = true;

                // Clipping toggle not being enabled now is causing the sectioning panel in the plugin to not update in the same way
                OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
                OnPropertyChanged(nameof(IsAccessRestricted));
                OnPropertyChanged(nameof(OrderedProjects));
                OnPropertyChanged(nameof(FilterIssueListOnSectioning));
                OnPropertyChanged(nameof(KeepSectioningWhenFilteringIssues));
                ChangeUIDimensions();
            }
            catch (Exception exception)
            {
                OnAsyncException(new ExceptionEventArgs(exception));
            }
            finally
            {
                ProjectsLoading = false;
            }
        }

        /// <summary>
        /// Renames the summary object itself, so the completed prefix is part of the name that
        /// sorting and display use.
        /// </summary>
        private static void AddCompletedToProjectName(ProjectSummary project)
        {
            if (project.ProjectStatus == ProjectLifecycleStatus.Completed)
                project.Name = Resources.Completed + project.Name;
        }

        /// <summary>
        /// Turns filtering off so the next load sends an empty filter and default sort, then
        /// reloads issues and details without awaiting.
        /// </summary>
        private void ResetFilters()
        {
            DisplayFilter = false;
            FilteringOn = false;

            FilterOptions.ResetFilter();
            FilterOptions.ResetSortInfo();
            LoadIssuesFirstPage();
            LoadProjectDetails();
        }

        /// <summary>
        /// The first request uses skip 1, and each further page advances by the page size. For
        /// example, with 100 the skips run 1, 101, 201.
        /// </summary>
        private void LoadIssuesFirstPage(bool isFirstIssueLoad = false)
        {
            IssuesActualSkip = 1;
            LoadIssues(IssuesActualSkip, IssuesActualPageTake, true, isFirstIssueLoad);
        }

        /// <summary>
        /// Appends the next page, so resetList is false and pinpoints are not redrawn. The
        /// select-all reset below runs as soon as LoadIssues yields at its first await, before the
        /// page arrives.
        /// </summary>
        private void LoadIssuesNextPage()
        {
            IssuesActualSkip = IssuesActualSkip + IssuesActualPageTake;
            LoadIssues(IssuesActualSkip, IssuesActualPageTake, false, false);

            // After loading new issues, we need to deselect the select all checkbox while not raising its property change 
            // event to avoid unwanted behaviour
            SkipSelectAllLogicIssue = true;
            AreAllIssuesSelected = false;
            SkipSelectAllLogicIssue = false;
        }

        /// <summary>
        /// Opens the Settings View for a model-based dialog if a current user exists
        /// </summary>
        public void OpenSettingsView()
        {
            if (CurrentUser != null)
            {
                // Deferred to ContextIdle on the current dispatcher. Holding Left Shift opens the
                // settings view with the view-in-model debug setting enabled.
                Dispatcher.CurrentDispatcher.BeginInvoke((Action) (() =>
                {
                    bool userChangedSettings;

                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        var viewModel = IocContainer.Instance.Resolve<UserApplicationSettingsViewModel>();

                        viewModel.IsViewInModelDebugSettingEnabled = true;
                        userChangedSettings = windowManager.ShowModalWindow<UserApplicationSettingsView>(viewModel);
                    }
                    else
                    {
                        userChangedSettings = windowManager.ShowModalWindow<UserApplicationSettingsView, UserApplicationSettingsViewModel>();
                    }

                    // Nothing is re-announced or raised unless the dialog reports that settings
                    // changed.
                    if (!userChangedSettings)
                    {
                        return;
                    }

                    OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));

                    UserApplicationSettingsChanged?.Invoke(this, EventArgs.Empty);
                }), DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Forcing the flag to true makes ToggleIssuesSelection take its deselect branch and then
        /// flip the flag to false.
        /// </summary>
        private void DeselectAllIssues()
        {
            areAllIssuesSelected = true;
            ToggleIssuesSelection();
        }

        /// <summary>
        /// Flips selection of every visible issue according to the current flag, with handlers
        /// detached so counting happens once afterwards. The flag is then inverted and announced.
        /// Hidden issues keep their selection state.
        /// </summary>
        private void ToggleIssuesSelection()
        {
            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged -= IssueOnPropertyChanged;
            }

            foreach (var issueViewModel in VisibleIssues)
            {
                if (areAllIssuesSelected)
                {
                    issueViewModel.DeselectIssue();
                }
                else if (issueViewModel.IsVisible)
                {
                    issueViewModel.SelectIssue();
                }
            }

            areAllIssuesSelected = !areAllIssuesSelected;

            UpdateSelectedIssuesCount();

            OnPropertyChanged(nameof(AreAllIssuesSelected));

            foreach (var viewModel in VisibleIssues)
            {
                viewModel.PropertyChanged += IssueOnPropertyChanged;
            }
        }

        /// <summary>
        /// The label switches to "x of y" once any issue is hidden by clipping or selected.
        /// IssueCount then counts only visible issues.
        /// </summary>
        public void UpdateIssueCountFromVisibility()
        {
            // True if ANY of the issues has been clipped OR selected
            issueClippedOrSelected = Issues.Any(i => !i.IsVisible || i.IsSelected);
            IssueCount = Issues.Count(i => i.IsVisible);
        }

        private void UserPointPicker_StartedPicking(object sender, EventArgs e)
        {
            pageNavigator.NavigateToPage<PointLocationOperationPage, PointLocationOperationViewModel>();
        }

        private void UserPointPicker_PickingDone(object sender, EventArgs e)
        {
            pageNavigator.NavigateToPage<Views.IssuesList, JalsaBexViewModel>();
        }

        /// <summary>
        /// Sets the user through the UI-thread helper, which raises the change notice and updates
        /// the display name on that thread.
        /// </summary>
        public void SetActiveUser(UserApiModel userModel)
        {
            // Need to invoke this on the main UI thread due to being called from 
            // an async operation which changes the thread the call is made on.
            OnUIThread(() =>
            {
                CurrentUser = userModel;
            });
        }

        /// <summary>
        /// A null hub yields a null user without calling the API. Otherwise the user info is
        /// fetched with the add-in settings for this add-in type.
        /// </summary>
        private async Task<UserApiModel> GetUserModelForTargetHub(HubDetail hub)
        {
            return hub == null ? null : new UserApiModel(await ApiClient.GetUserInfoWithAddinSettings(hub.Id, AddinReference.AddinType).ConfigureAwait(true));
        }

        /// <summary>
        /// Shows a modal warning over the main window. The profile URL fills two placeholders in
        /// the content text, and hyperlinks are enabled so it can be clicked.
        /// </summary>
        private void DisplayCompleteProfileWarning(IncompleteUserProfileException incompleteUserProfileException)
        {
            var messageEventArgs = new ShowMessageEventArgs(
                Resources.IncompleteUserProfileMainInstruction,
                Resources.ActionRequired,
                MessageType.Warning,
                MessageButton.Close,
                200)
            {
                ContentMessage = string.Format(Resources.IncompleteUserProfileContent,
                    incompleteUserProfileException.CompleteProfileUrl, incompleteUserProfileException.CompleteProfileUrl),
                EnableHyperlinks = true
            };

            dialogService.ShowModalMessage(messageEventArgs, windowManager.MainWindowHandle);
        }
    }
}
