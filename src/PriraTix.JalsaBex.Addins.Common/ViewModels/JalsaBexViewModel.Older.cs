/*
 * Drives an add-in's issue-list panel. The user picks a hub, then a project, and the view model
 * loads that project's settings and a paged list of issues from the web API into bound
 * collections. Choosing a hub resolves the user for that hub, points the API client at the hub's
 * regional URL and reloads the projects. Choosing a project resets the filters, reloads project
 * details, lookup lists and users, and then loads the first issue page. The busy state combines
 * several loading flags into Loading, and the commands assigned from outside are passed on to each
 * IssueViewModel that FillIssueList creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.Views.Page;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using JalsaBex.Common.WebAPI.Models.Views;
using AsyncAwaitBestPractices.MVVM;
using Unity;
using ApplicationCommand = PriraTix.JalsaBex.Addins.Common.Commands.ApplicationCommand;
using UserApiModel = PriraTix.JalsaBex.Addins.Common.Models.UserApiModel;
using UserTemplateModel = PriraTix.JalsaBex.Addins.Common.Models.UserTemplateModel;
using ProjectUser = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectUser;
using ProjectIssuePriority = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssuePriority;
using ProjectIssueType = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssueType;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Bound by the issue list views; most async loaders here are async void, so they catch their
    /// own exceptions and report them through the dialog service or TryLogout.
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
        private readonly IApiContextFactory apiContextFactory;
        private readonly IDialogService dialogService;
        private bool displayFilter;
        private bool filteringOn;
        /// <summary>
        /// Set by UpdateIssueCountFromVisibility when any issue is hidden or selected; it makes
        /// IssueCountLabel switch from a plain total to the "x of y" form.
        /// </summary>
        private bool issueClippedOrSelected;
        /// <summary>
        /// Set to true by LoadProjectAndIssues and consumed once by LoadProjectDetailsTask, so the
        /// user's default filter template is applied only on the first details load after a project
        /// is chosen, not on later refreshes.
        /// </summary>
        private bool isProjectFirstLoadAfterSelection = false;
        private bool hubsLoading;
        private bool issuesLoading;
        private bool projectsLoading;
        private bool projectSettingsLoading;
        private bool executingCommand;
        private HubDetail selectedHub;
        private ProjectSummary selectedProject;
        private ApplicationCommand selectedSplitButtonCommand;
        private string userDisplayName;
        private UpdateInformationViewModel updateInformation;
        private int issueCount;
        private int totalUserProjectIssueCount;
        /// <summary>
        /// Remembered toggle state for ToggleIssuesSelection; it is not recomputed from the issues
        /// themselves, so the refresh and reset commands set it back to false.
        /// </summary>
        private bool areAllIssuesSelected;
        private bool selectingOverlays;
        private string loadingText = Properties.Resources.BusyIndicator_PleaseWait;
        private double backgroundImageHeight;
        private double actionsMenuMarginBottom;

        public event EventHandler IssuesReloaded;
        public event EventHandler UserApplicationSettingsChanged;

        public JalsaBexApiClient ApiClient { get; }

        public ObservableCollection<ApplicationCommand> AddButtonCommands { get; } =
            new ObservableCollection<ApplicationCommand>();

        /// <summary>
        /// True only when the platform supports pinpoint overlays and the current user's settings
        /// explicitly show clash spheres as billboards; with no user or no settings the
        /// null-conditional chain yields false.
        /// </summary>
        public bool CanSeeFilterIssuesBaseOnClipping
        {
            get
            {
                return AddinReference.SupportedFeatures.IsSupported(AddinFeature.PinpointOverlays) &&
                       CurrentUser?.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres == true;
            }
        }

        public bool FilterIssueListOnSectioning
        {
            get
            {
                // Without a user or settings the flag reads as false.
                return (CurrentUser?.UserAddinSettings?.FilterIssueListOnSectioning ?? false);
            }

            set
            {
                // Without addin settings there is nowhere to store the flag, so the change is
                // dropped and no notification is raised.
                if (CurrentUser.UserAddinSettings == null)
                {
                    return;
                }

                CurrentUser.UserAddinSettings.FilterIssueListOnSectioning = value;
                // The layout sizes depend on this flag, so they are recomputed before listeners
                // are told it changed.
                ChangeUIDimensions();
                OnPropertyChanged(nameof(FilterIssueListOnSectioning));
                // SaveUserAddinSetting is async void, so the setter returns before the save
                // finishes; a failed save ends in TryLogout rather than reverting the value.
                SaveUserAddinSetting();
            }
        }

        public bool KeepSectioningWhenFilteringIssues
        {
            get
            {
                // Reads false when there is no user or no addin settings.
                return (CurrentUser?.UserAddinSettings
                            ?.KeepSectioningWhenFilteringIssues ??
                        false);
            }
            set
            {
                // Same guard as FilterIssueListOnSectioning: the value is dropped when there are
                // no settings, and no layout change is needed for this flag.
                if (CurrentUser.UserAddinSettings == null)
                {
                    return;
                }

                CurrentUser.UserAddinSettings.KeepSectioningWhenFilteringIssues = value;
                OnPropertyChanged(nameof(KeepSectioningWhenFilteringIssues));
                SaveUserAddinSetting();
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
        /// Start offset for the next issue request; LoadIssuesFirstPage sets it to 1 and
        /// LoadIssuesNextPage advances it by the page size.
        /// </summary>
        public int IssuesActualSkip { get; set; }
        /// <summary>
        /// Page size for issue requests; the constructor may replace the default of 100 with the
        /// issueRetrievalPageSize setting.
        /// </summary>
        public int IssuesActualPageTake { get; set; } = 100;

        private bool allItemsLoaded = true;
        /// <summary>
        /// LoadMoreItemsAvailable is derived from this flag, so both notifications are raised.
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
        /// Example: with AllItemsLoaded false and no pinpoint selection in progress this is true;
        /// starting pinpoint selection hides the load-more option without changing the paging
        /// state.
        /// </summary>
        public bool LoadMoreItemsAvailable
        {
            get
            {
                return !AllItemsLoaded && !SelectingPinpoints;
            }
        }

        public IVisibleClashSpheres VisibleClashSpheres { get; set; }

        public ObservableCollectionEx<IssueViewModel> Issues { get; } = new ObservableCollectionEx<IssueViewModel>();

        /// <summary>
        /// The user is held by currentUserProvider rather than a field, so other components that
        /// read the provider see the same model.
        /// </summary>
        public UserApiModel CurrentUser
        {
            get { return currentUserProvider.GetCurrentUserModel(); }
            private set
            {
                currentUserProvider.SetCurrentUserModel(value);

                OnPropertyChanged(nameof(CurrentUser));

                if (value != null)
                {
                    // For example, FirstName "Ana" and LastName "Ruiz" give "Ana Ruiz"; a null
                    // user clears the display name.
                    UserDisplayName = value.FirstName + " " + value.LastName;
                }
                else
                {
                    UserDisplayName = null;
                }
            }
        }

        public ObservableCollection<HubDetail> Hubs { get; } = new ObservableCollection<HubDetail>();

        public bool DisplayFilter
        {
            get => displayFilter;
            set
            {
                displayFilter = value;
                OnPropertyChanged(nameof(DisplayFilter));
            }
        }

        public bool FilteringOn
        {
            get => filteringOn;
            set
            {
                filteringOn = value;
                OnPropertyChanged(nameof(FilteringOn));
            }
        }

        /// <summary>
        /// Loading includes this flag, so its notification is raised as well.
        /// </summary>
        public bool IsExecutingCommand
        {
            get => executingCommand;
            set
            {
                executingCommand = value;
                OnPropertyChanged(nameof(IsExecutingCommand));
                OnPropertyChanged(nameof(Loading));
            }
        }

        public EditIssueCommand EditIssueCommand { get; set; }
        public OpenIssueOnWebCommand OpenIssueOnWebCommand { get; set; }
        public ArchiveIssueCommand ArchiveIssueCommand { get; set; }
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

        public string LoadingText
        {
            get { return loadingText; }
            set
            {
                loadingText = value;
                OnPropertyChanged(nameof(LoadingText));
            }
        }

        public bool HubsLoading
        {
            get => hubsLoading;
            set
            {
                hubsLoading = value;
                OnPropertyChanged(nameof(HubsLoading));
            }
        }

        public bool IssuesLoading
        {
            get => issuesLoading;
            set
            {
                issuesLoading = value;
                OnPropertyChanged(nameof(IssuesLoading));
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// The combined busy flag. HubsLoading is not part of it, so loading hubs alone does not
        /// count as Loading.
        /// </summary>
        public bool Loading => (ProjectsLoading || IssuesLoading || ProjectSettingsLoading || IsExecutingCommand);

        public IssueDetailsViewModel IssueDetailsViewModel { get; set; }

        public ICollectionView OrderedHubs { get; }

        public bool ProjectsLoading
        {
            get => projectsLoading;
            set
            {
                projectsLoading = value;
                OnPropertyChanged(nameof(ProjectsLoading));
                OnPropertyChanged(nameof(Loading));
            }
        }
        public bool ProjectSettingsLoading
        {
            get => projectSettingsLoading;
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
        /// Private source of OrderedProjects; the views bind to the sorted view rather than to this
        /// list.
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
        /// Replaced as a whole by LoadProjectUsers; LoadProjectDetailsTask searches it for the
        /// current user to set the project role.
        /// </summary>
        public IEnumerable<ProjectUser> ProjectUsers { get; private set; } = new List<ProjectUser>();
        /// <summary>
        /// Every status of the project, fetched by LoadAllProjectStatuses; the status filter
        /// choices come from this list, while ProjectStatus holds the statuses allowed in the
        /// project details.
        /// </summary>
        public ObservableCollection<ProjectIssueStatus> AllProjectStatuses { get; } = new ObservableCollection<ProjectIssueStatus>();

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
            IWindowManager windowManager)
        {
            // Services are stored before any command is built, because the command predicates and
            // the point-picker handlers read them later.
            this.currentUserProvider = currentUserProvider;
            this.currentProjectAndHubProvider = currentProjectAndHubProvider;
            this.pageNavigator = pageNavigator;
            this.sessionManager = sessionManager;
            this.configurationProvider = configurationProvider;
            this.credentialCache = credentialCache;
            this.windowManager = windowManager;
            this.apiContextFactory = apiContextFactory;
            this.dialogService = dialogService;
            ApiClient = apiClient;
            VisibleClashSpheres = visibleClashSpheres;
            ModelInformationProvider = modelInformationProvider;
            AddinReference = addinReference;
            FeatureFlagsCache = featureFlagsCache;
            UpdateInformation = updateInformationViewModel;

            // The default view is the one WPF binds to for Issues; its filter hides any issue
            // whose IsVisible is false, while Issues itself keeps every loaded issue.
            ViewIssues = CollectionViewSource.GetDefaultView(Issues);

            ViewIssues.Filter = issue =>
            {
                var i = issue as IssueViewModel;
                return i.IsVisible;
            };

            OrderedProjects = CollectionViewSource.GetDefaultView(Projects);
            // Projects are ordered by their ProjectStatus value first and by name within each
            // status.
            OrderedProjects.SortDescriptions.Add(new SortDescription("ProjectStatus", ListSortDirection.Ascending));
            OrderedProjects.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            OrderedHubs = CollectionViewSource.GetDefaultView(Hubs);
            OrderedHubs.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // Logout runs asynchronously, and its failures go to HandleLogoutException instead of
            // escaping the command.
            LogoutCommand = new AsyncCommand(sessionManager.Logout, onException: HandleLogoutException);

            FilterOptions = new FilterOptionsViewModel
            {
                ApplyFilterCommand = new RelayCommand(ApplyFilter, (o) => true),
            };

            // Refresh clears the toggle state, reloads issues from the first page and reloads
            // project details; it is disabled while anything is Loading, so it cannot start a
            // second load over a running one.
            RefreshFilterCommand = new RelayCommand(() =>
            {
                areAllIssuesSelected = false;
                LoadIssuesFirstPage();
                LoadProjectDetails();
            }, (o) =>
            {
                return SelectedProject != null && !Loading;
            });

            ResetFilterCommand = new RelayCommand(() =>
            {
                areAllIssuesSelected = false;
                ResetFilters();
            }, (o) => SelectedProject != null);

            LoadMoreIssuesCommand = new RelayCommand(LoadIssuesNextPage, (o) => SelectedProject != null);

            // Enabled only when issues are loaded and the user's role on the selected project is
            // not View.
            ToggleIssuesSelectionCommand = new RelayCommand(ToggleIssuesSelection,
                o => Issues.Any() && IsCurrentUserEditor);

            // Enabled only while at least one issue is selected.
            DeselectAllIssuesCommand = new RelayCommand(DeselectAllIssues, o => Issues.Any(x => x.IsSelected));

            // Settings can only be opened once both the user's own addin settings and the default
            // settings are present.
            OpenSettingsCommand = new RelayCommand(OpenSettingsView, o => CurrentUser != null
                                                                          && CurrentUser.UserAddinSettings != null
                                                                          && CurrentUser.DefaultUserAddinSettings !=
                                                                          null);

            // The page-size setting is used only when it parses to a positive integer; for example
            // "50" gives pages of 50, while "0", "-5" or "abc" keep the default of 100.
            var issueRetrievalPageSizeConfigValue =
                JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings[
                    "issueRetrievalPageSize"];

            if (issueRetrievalPageSizeConfigValue != null)
            {
                var pageSizeStringValue = issueRetrievalPageSizeConfigValue.Value;
                var result = int.TryParse(pageSizeStringValue, out var parsedPageSize);

                if (result && parsedPageSize > 0)
                {
                    IssuesActualPageTake = parsedPageSize;
                }
            }

            // The picker events are subscribed only when the add-in supports manual locations;
            // while picking, the panel navigates to the point location page and returns to the
            // issue list when picking is done.
            if (AddinReference.SupportedFeatures.IsSupported(AddinFeature.AddManualLocation))
            {
                var userPointPickerService = IocContainer.Instance.Resolve<IUserPointPickerService>();

                userPointPickerService.StartedPicking += UserPointPicker_StartedPicking;
                userPointPickerService.PickingDone += UserPointPicker_PickingDone;
            }

            // Sets the initial layout; if no user is set yet, CanSeeFilterIssuesBaseOnClipping is
            // false and the NoFilterIssues sizes apply.
            ChangeUIDimensions();

            sessionManager.LoggedOut += SessionManager_LoggedOut;
        }

        private void HandleLogoutException(Exception exception)
        {
            dialogService.DisplayUnhandledException(Properties.Resources.Error_Unexpected, exception, Dispatcher);
        }

        /// <summary>
        /// Going through the CurrentUser setter also clears UserDisplayName and notifies bindings.
        /// </summary>
        private void SessionManager_LoggedOut(object sender, EventArgs e)
        {
            Projects.Clear();
            CurrentUser = null;
        }

        public IDisposable BeginExecuteCommand()
        {
            return BeginExecuteCommand(Properties.Resources.BusyIndicator_PleaseWait);
        }

        /// <summary>
        /// Meant for a using block around a long command: it shows the busy indicator with the
        /// given text, and disposing the result clears it and asks WPF to re-evaluate CanExecute.
        /// Scopes are not counted, so disposing any one of them clears the busy state.
        /// </summary>
        public IDisposable BeginExecuteCommand(string text)
        {
            IsExecutingCommand = true;
            LoadingText = text;
            return new DisposableCallback(() =>
            {
                IsExecutingCommand = false;
                LoadingText = Properties.Resources.BusyIndicator_PleaseWait;
                CommandManager.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// Returns null when no hub or project is selected; otherwise the project context comes
        /// from apiContextFactory.
        /// </summary>
        private async Task<ProjectDetail> GetProjectDetailsAsync()
        {
            if (SelectedHub == null || SelectedProject == null)
            {
                return null;
            }

            var projectApiContext = apiContextFactory.CreateProjectApiContext();
            return await ApiClient.GetProjectDetails(projectApiContext);
        }

        /// <summary>
        /// Without a hub an empty list is returned, so ReloadProjects leaves the project list empty
        /// instead of calling the API.
        /// </summary>
        public async Task<IEnumerable<ProjectSummary>> GetUserProjectsAsync()
        {
            return SelectedHub == null
                ? new List<ProjectSummary>()
                : await ApiClient.GetProjects(SelectedHub.Id);
        }

        /// <summary>
        /// Closes the filter panel and sets FilteringOn, which makes LoadIssuesSummary use the
        /// applied sort and filter. It also takes a snapshot of the applied filters before
        /// reloading from the first page.
        /// </summary>
        private void ApplyFilter()
        {
            DisplayFilter = false;
            FilteringOn = true;
            FilterOptions.SetAppliedFilters();
            LoadIssuesFirstPage();
            LoadProjectDetails();
        }

        /// <summary>
        /// Deletes every visible clash sphere whose key is not a clash id of any given issue. For
        /// example, visible keys {a, b, c} and loaded clash ids {a, c} delete only b.
        /// </summary>
        private void ResetVisibleClashesAfterLoadIssues(IEnumerable<IssueViewModel> loadedIssues)
        {
            var allExternalClashIds = new List<string>();

            foreach (var issue in loadedIssues.Where(x => x.AllAvailableClashes.Any()))
            {
                allExternalClashIds.AddRange(issue.AllAvailableClashes.Select(c => c.UniqueId));
            }

            var ids2Remove = VisibleClashSpheres
                .GetAllKeys()
                .Except(allExternalClashIds);

            VisibleClashSpheres.DeleteSpheres(ids2Remove.ToList());
        }

        private void ReapplyIsClashShownFlagWithVisibleClashes(IEnumerable<IssueViewModel> loadedIssues)
        {
            // The sphere keys are put into a dictionary and used as a set, so each clash lookup
            // below is a key lookup.
            var allVisibleClashIdsDictionary = VisibleClashSpheres
                .GetAllKeys()
                .ToDictionary(k => k, k => k);

            foreach (var issue in loadedIssues)
            {
                // An issue counts as shown if any one of its clashes still has a visible sphere.
                issue.IsClashShown = issue.AllAvailableClashes.Any(c => allVisibleClashIdsDictionary.ContainsKey(c.UniqueId));
            }
        }

        /// <summary>
        /// Shared by the first-page and next-page loaders. When resetList is true the list is
        /// cleared, otherwise new issues are appended. The busy flag is always cleared in finally,
        /// even after an error.
        /// </summary>
        private async void LoadIssues(int skip, int take, bool resetList, bool isFirstIssueLoad = false)
        {
            try
            {
                Issues.SupressNotification = false;
                IssuesLoading = true;

                if (resetList)
                {
                    // empty the issue list so no issue pinpoint will remain on screen
                    // and we will not need to update the old list
                    Issues.Clear();
                }

                if (SelectedProject != null)
                {
                    // The project may change during this await; FillIssueList then throws
                    // NoProjectSelectedException, which is ignored below, and any issues added
                    // before the throw stay in the list.
                    var loadIssues = await LoadIssuesSummary(skip, take);
                    FillIssueList(loadIssues);

                    // IssueCount counts every issue loaded so far across pages, while the total
                    // comes from the server for the user's project.
                    IssueCount = Issues.Count;
                    TotalUserProjectIssueCount = loadIssues.UserProjectIssuesCount;

                    // The sphere cleanup runs over all loaded issues, not only the new page, so
                    // spheres for earlier pages survive. Pruning comes before the flag pass so
                    // IsClashShown reflects only the spheres that remain.
                    ResetVisibleClashesAfterLoadIssues(Issues);
                    ReapplyIsClashShownFlagWithVisibleClashes(Issues);
                }
                else
                {
                    IssueCount = 0;
                    TotalUserProjectIssueCount = 0;
                }

                // Raised after the counts are updated, and also when no project is selected.
                IssuesReloaded?.Invoke(this, EventArgs.Empty);

                // Example: 100 loaded of 250 gives false, so more can be loaded; 250 of 250, or 0
                // loaded, gives true.
                AllItemsLoaded = ((IssueCount == 0) || !(IssueCount < totalUserProjectIssueCount));

                // Pinpoints are drawn only on the first load after a project is selected; later
                // pages and refreshes do not call ShowPinpoints.
                if (ArePinpointsOverlaysEnabled & isFirstIssueLoad)
                {
                    ShowPinpoints(Issues.ToList(), resetList);
                }

                // Adding or clearing issues changes what the toggle and deselect commands allow,
                // so WPF is asked to re-query CanExecute.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (NoProjectSelectedException)
            {
                // Ignore, this is a valid state for the plugin.
            }
            catch (Exception e)
            {
                OnAsyncException(new ExceptionEventArgs(e));
            }
            finally
            {
                IssuesLoading = false;
            }
        }

        /// <summary>
        /// Converts each summary using the allowed ProjectStatus list. Priority and type are
        /// resolved by id from the loaded lookup lists and are null when no id matches. Each
        /// IssueViewModel then receives the shared commands and feature flags.
        /// </summary>
        private void FillIssueList(IssuesListResult issuesSummary)
        {
            // The feature checks are done once per page rather than once per issue.
            var areClashSpheresAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.ClashSpheres);
            var isSaveViewStateAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.RestoreViewState);
            var isIsolateElementsAvailable = AddinReference.SupportedFeatures.IsSupported(AddinFeature.IsolateElements);
            var canAddManualLocation = AddinReference.SupportedFeatures.IsSupported(AddinFeature.AddManualLocation);
            
            foreach (var issue in issuesSummary.Issues.Select(i => i.ToIssueWcfCompatibility(ProjectStatus)))
            {
                issue.Priority = ProjectPriorities.Select(x => x.ToExternalPriority()).FirstOrDefault(i => i.Id == issue.PriorityId);
                issue.Type = ProjectTypes.Select(x => x.ToExternalType()).FirstOrDefault(i => i.Id == issue.TypeId);

                // Checked for every issue because the selection can change while a page is being
                // loaded.
                if (SelectedProject == null)
                {
                    throw new NoProjectSelectedException();
                }

                Issues.Add(new IssueViewModel(SelectedProject.Id, issue, this)
                {
                    CanAddManualLocation = canAddManualLocation,
                    DeselectAllIssuesCommand = this.DeselectAllIssuesCommand,
                    EditIssueCommand = this.EditIssueCommand,
                    OpenIssueOnWebCommand = this.OpenIssueOnWebCommand,
                    ArchiveIssueCommand = this.ArchiveIssueCommand,
                    ViewInModelCommand = this.ViewInModelCommand,
                    ShowClashSphereCommand = this.ShowClashSphereCommand,
                    HideClashSphereCommand = this.HideClashSphereCommand,
                    ShowClashPinpointCommand = this.ShowClashPinpointCommand,
                    HideClashPinpointCommand = this.HideClashPinpointCommand,
                    RestoreViewStateCommand = this.HideSavedElementsCommand,
                    IsolateElementsCommand = IsolateElementsCommand,
                    AreClashSpheresAvailable = areClashSpheresAvailable,
                    IsSaveViewStateAvailable = isSaveViewStateAvailable,
                    IsIsolateElementsAvailable = isIsolateElementsAvailable,
                    AddManualLocationToIssueCommand = this.AddManualLocationToIssueCommand,
                    AppendActiveViewpointToIssueCommand = this.AppendActiveViewpointToIssueCommand,
                    UpdateActiveViewpointCommand = this.UpdateActiveViewpointCommand,
                    IssueSummary = issuesSummary.Issues.FirstOrDefault(i => i.Id == issue.Id)
                });
            }
        }

        /// <summary>
        /// Without active filtering, default sort and filter objects are sent. The hub and project
        /// ids come from currentProjectAndHubProvider, not from this view model's fields.
        /// </summary>
        private async Task<IssuesListResult> LoadIssuesSummary(int skip, int take)
        {
            var orderBy = FilteringOn ? FilterOptions.AppliedIssueSortInfo : new IssueSortInfos();
            var filterBy = FilteringOn ? FilterOptions.AppliedIssueFilter : new IssueFilter();

            var projectApiContext = new ProjectApiContext(this.currentProjectAndHubProvider.SelectedHub.Id,
                this.currentProjectAndHubProvider.SelectedProject.Id);

            var sortBy = orderBy.ToWebApiSortExpression();
            var issueFilter = filterBy.ToWebApiIssueFilterSummary();

            return await ApiClient.GetIssues(projectApiContext, skip, take, sortBy, issueFilter);
        }

        /// <summary>
        /// Called with the whole issue list. On a reset, all clash and view pinpoints are hidden
        /// first, so none remain from the previous list.
        /// </summary>
        private void ShowPinpoints(List<IssueViewModel> issueList, bool resetList)
        {
            if (resetList)
            {
                HideAllClashPinpointsCommand?.Execute(null);
                HideAllViewPinpointsCommand?.Execute(null);
            }

            // Nothing more is drawn unless the user's setting is explicitly true.
            if (CurrentUser?.UserAddinSettings?.ArePinpointsVisibleByDefault != true)
            {
                return;
            }

            ShowAllViewPinpointsCommand?.Execute(issueList);

            // Clash pinpoints are skipped only when the billboard setting is explicitly false; a
            // missing setting still shows them.
            if (CurrentUser?.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres != false)
            {
                ShowAllClashPinpointsCommand?.Execute(issueList);
            }
        }

        /// <summary>
        /// The setter notifies only IssueCountLabel, since that is the bound text built from this
        /// value.
        /// </summary>
        public int IssueCount
        {
            get => issueCount;
            set
            {
                issueCount = value;
                OnPropertyChanged(nameof(IssueCountLabel));
            }
        }

        public int TotalUserProjectIssueCount
        {
            get => totalUserProjectIssueCount;
            set
            {
                totalUserProjectIssueCount = value;
                OnPropertyChanged(nameof(IssueCountLabel));
            }
        }

        /// <summary>
        /// Builds the count text. For example, with a page size of 100, 100 loaded and 250 in
        /// total, no filtering, it gives the Showing prefix, "100 of 250" and the Issues word. With
        /// filtering on and 30 in total, all loaded, it gives the Showing prefix, "30" and the
        /// Results word. A total of 0 without filtering gives No_Issues.
        /// </summary>
        public string IssueCountLabel
        {
            get
            {
                if (totalUserProjectIssueCount == 0 && !filteringOn)
                {
                    return Properties.Resources.No_Issues;
                }

                var issueListIsLargerThanPageTake = totalUserProjectIssueCount > IssuesActualPageTake;
                var filteringIssuesBasedOnClipping = CanSeeFilterIssuesBaseOnClipping && FilterIssueListOnSectioning;

                var somethingHidden = ((issueClippedOrSelected || filteringOn) || issueListIsLargerThanPageTake ||
                                       filteringIssuesBasedOnClipping);
                var showingSomething = somethingHidden ? Properties.Resources.Showing + " " : "";
                var issuesOrResultsText = filteringOn ? Properties.Resources.Results : Properties.Resources.Issues;

                // The "x of y" form is used only when issues are hidden, selected or clipped, or
                // when the total exceeds one page; filtering alone shows just the total.
                var quantityText = (issueClippedOrSelected | issueListIsLargerThanPageTake | filteringIssuesBasedOnClipping) ? string.Format("{0} {1} {2}", issueCount, Properties.Resources.of, totalUserProjectIssueCount) : string.Format("{0}", totalUserProjectIssueCount);

                return showingSomething + quantityText + " " + issuesOrResultsText;
            }
        }

        /// <summary>
        /// The setter starts SetSelectedHub without awaiting it; the field changes inside that
        /// method, and bindings are notified from its finally block.
        /// </summary>
        public HubDetail SelectedHub
        {
            get => selectedHub;
            set => SetSelectedHub(value);
        }
        public async Task SetSelectedHub(HubDetail hub)
        {
            try
            {
                // The project list is cleared before the window check, so it is empty even if the
                // hub change is cancelled.
                Projects.Clear();

                // If the open modeless windows refuse to close, the selection stays as it was and
                // the notification makes the bound control show the old hub again.
                if (!this.windowManager.CloseModelessJalsaBexWindows())
                {
                    OnPropertyChanged(nameof(SelectedHub));
                    return;
                }

                // Kept so an incomplete profile can roll the hub, and the API base URL, back to
                // the previous selection.
                var previousSelection = this.selectedHub;
                this.selectedHub = hub;

                // The base URL must point at the new hub's region before the user info request
                // below is sent.
                UpdateApiClientBaseUrl();
                UserApiModel targetUserModel;

                try
                {
                    targetUserModel = await GetUserModelForTargetHub(hub);
                }
                catch (IncompleteUserProfileException incompleteUserProfile)
                {
                    this.selectedHub = previousSelection;
                    UpdateApiClientBaseUrl();
                    DisplayCompleteProfileWarning(incompleteUserProfile);
                    return;
                }
                catch (ApiExpiredSubscriptionException)
                {
                    // An expired subscription leaves no hub selected and empty lists; the rethrow
                    // reaches the outer catch, which shows the error dialog.
                    this.selectedHub = null;
                    UpdateApiClientBaseUrl();
                    Projects.Clear();
                    Issues.Clear();
                    throw;
                }

                currentProjectAndHubProvider.SetSelectedHub(hub);
                SetActiveUser(targetUserModel);

                if (targetUserModel != null)
                {
                    // Runs only when a hub produced a user model, so legacy credential migration
                    // is skipped when the hub is null.
                    this.currentUserProvider.SetCurrentUserModel(targetUserModel);
                    MigrateLegacyScheduledPublishCredentials();
                }

                // ReloadProjects is async void and is not awaited, so this method finishes while
                // the projects are still loading.
                ReloadProjects();
            }
            catch (Exception exception)
            {
                dialogService.DisplayUnhandledException(Properties.Resources.Error_Unexpected, exception,
                    Dispatcher);
            }
            finally
            {
                OnPropertyChanged(nameof(SelectedHub));
            }
        }

        /// <summary>
        /// A null hub or an empty regional URL resets the client to its default base URL; otherwise
        /// requests go to the hub's regional API.
        /// </summary>
        private void UpdateApiClientBaseUrl()
        {
            if (string.IsNullOrEmpty(this.selectedHub?.RegionSummary.ApiRegionalUrl))
            {
                ApiClient.ResetBaseUrl();
            }
            else
            {
                ApiClient.UpdateBaseUrl(this.selectedHub.RegionSummary.ApiRegionalUrl);
            }
        }

        /// <summary>
        /// After the modeless windows close, the field and the provider are updated before
        /// LoadProjectAndIssues starts, because that load reads the selection from both. The load
        /// is not awaited.
        /// </summary>
        public ProjectSummary SelectedProject
        {
            get => selectedProject;
            set
            {
                if (!this.windowManager.CloseModelessJalsaBexWindows())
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

        /// <summary>
        /// Role starts as reported in the project summary, and LoadProjectDetailsTask later
        /// replaces it with the role from the project user list.
        /// </summary>
        public bool IsCurrentUserEditor
            => SelectedProject != null && SelectedProject.Role != ProjectUserRole.View;

        public IModelInformationProvider ModelInformationProvider { get; }

        public AddinReferenceBase AddinReference { get; }

        public IFeatureFlagsCache FeatureFlagsCache { get; }

        /// <summary>
        /// Defaults lazily to the first registered add command; the assignment goes through the
        /// setter so the text binding is notified.
        /// </summary>
        public ApplicationCommand SelectedSplitButtonCommand
        {
            get
            {
                if (this.selectedSplitButtonCommand == null && this.AddButtonCommands.Any())
                {
                    this.SelectedSplitButtonCommand = this.AddButtonCommands.First();
                }

                return this.selectedSplitButtonCommand;
            }
            set
            {
                this.selectedSplitButtonCommand = value;
                OnPropertyChanged(nameof(SelectedSplitButtonCommand));
                OnPropertyChanged(nameof(SelectedSplitButtonCommandText));
            }
        }

        public string SelectedSplitButtonCommandText
        {
            get
            {
                return this.selectedSplitButtonCommand.Text;
            }
        }

        public string UserDisplayName
        {
            get => userDisplayName;
            set
            {
                userDisplayName = value;
                OnPropertyChanged(nameof(UserDisplayName));
            }
        }

        public UpdateInformationViewModel UpdateInformation
        {
            get { return this.updateInformation; }
            private set
            {
                this.updateInformation = value;
                OnPropertyChanged(nameof(UpdateInformation));
            }
        }

        public bool AreClashSpheresDisabled
            => !AddinReference.SupportedFeatures.IsSupported(AddinFeature.ClashSpheres);

        public bool ArePinpointsOverlaysEnabled
            => AddinReference.SupportedFeatures.IsSupported(AddinFeature.PinpointOverlays);

        /// <summary>
        /// Clears hubs and projects, then fills Hubs from the API. HubsLoading is cleared right
        /// after the request and again in finally, so it also resets on failure.
        /// </summary>
        public async void LoadHubs()
        {
            try
            {
                Hubs.Clear();
                Projects.Clear();

                HubsLoading = true;
                var hubs = await ApiClient.GetHubList();
                HubsLoading = false;

                foreach (var hub in hubs)
                {
                    Hubs.Add(hub);
                }
                
                OnPropertyChanged(nameof(OrderedHubs));
            }
            catch (Exception e)
            {
                OnAsyncException(new ExceptionEventArgs(e));
            }
            finally
            {
                HubsLoading = false;
            }
        }

        /// <summary>
        ///     This method migrates the legacy scheduled publish credentials for the current user (if available)
        ///     Ie copies them across to the new location and format so that the scheduled publishing keeps working
        /// </summary>
        private void MigrateLegacyScheduledPublishCredentials()
        {
            // The legacy credential is looked up by environment id and user id, while
            // MigrateLegacyCredentials saves under the username.
            var environmentId = configurationProvider.ActiveEnvironment.UniqueId;
            var userId = currentUserProvider.CurrentUser.Id.ToString();
            var username = currentUserProvider.CurrentUser.Username;

            var scheduledPublishCredential = Authentication.CredentialStorage.GetStoredCredentials(
                Authentication.CredentialCategory.PublishScheduler,
                environmentId,
                userId);

            if (scheduledPublishCredential != null)
            {
                MigrateLegacyCredentials(environmentId, username, scheduledPublishCredential);
            }
        }

        /// <summary>
        /// Writes the cache's current refresh token twice: under the legacy credential's own
        /// storage key with the username, and under the PublishScheduler category keyed by
        /// environment id and username.
        /// </summary>
        private void MigrateLegacyCredentials(string environmentId, 
            string username, 
            Models.Credential scheduledPublishCredential)
        {
            Authentication.CredentialStorage.SaveToken(scheduledPublishCredential.StorageKey, 
                credentialCache.RefreshToken, 
                username);

            Authentication.CredentialStorage.SaveToken(Authentication.CredentialCategory.PublishScheduler, 
                environmentId, 
                username, 
                credentialCache.RefreshToken);
        }

        /// <summary>
        /// Chooses one of three layout presets: filtering by sectioning on, filtering by sectioning
        /// off, or no clipping filter available.
        /// </summary>
        private void ChangeUIDimensions()
        {
            if (CanSeeFilterIssuesBaseOnClipping)
            {
                if (FilterIssueListOnSectioning)
                {
                    this.BackgroundImageHeight = UIStateDimensions.FilterIssuesWithSectioning.BackgroundImageHeight;
                    this.ActionsMenuMarginBottom = UIStateDimensions.FilterIssuesWithSectioning.ActionsMenuMarginBottom;
                }
                else if (!FilterIssueListOnSectioning)
                {
                    this.BackgroundImageHeight = UIStateDimensions.FilterIssuesWithoutSectioning.BackgroundImageHeight;
                    this.ActionsMenuMarginBottom = UIStateDimensions.FilterIssuesWithoutSectioning.ActionsMenuMarginBottom;
                }
            }
            else
            {
                this.BackgroundImageHeight = UIStateDimensions.NoFilterIssues.BackgroundImageHeight;
                this.ActionsMenuMarginBottom = UIStateDimensions.NoFilterIssues.ActionsMenuMarginBottom;
            }
        }

        /// <summary>
        /// Projects whose status is Completed get a name prefix. The settings-derived properties
        /// are notified because a hub change can bring a user with different addin settings, so the
        /// layout is recomputed afterwards.
        /// </summary>
        private async void ReloadProjects()
        {
            try
            {
                Projects.Clear();
                ProjectsLoading = true;

                var projectList = await GetUserProjectsAsync();

                foreach (var project in projectList)
                {
                    AddCompletedToProjectName(project);
                    Projects.Add(project);
                }

                OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
                OnPropertyChanged(nameof(OrderedProjects));
                OnPropertyChanged(nameof(FilterIssueListOnSectioning));
                OnPropertyChanged(nameof(KeepSectioningWhenFilteringIssues));

                ChangeUIDimensions();
            }
            catch (Exception e)
            {
                OnAsyncException(new ExceptionEventArgs(e));
            }
            finally
            {
                ProjectsLoading = false;
            }
        }

        private void AddCompletedToProjectName(ProjectSummary project)
        {
            // Example: a completed project named "Tower" becomes the Completed resource text
            // followed by "Tower"; this changes the Name used for sorting and display.
            if (project.ProjectStatus == PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectStatus.Completed)
            {
                project.Name = Properties.Resources.Completed + project.Name;
            }
        }

        /// <summary>
        /// Turns filtering off and clears both the filter and the sort choices, so
        /// LoadIssuesSummary falls back to the default sort and filter before the reload.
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
        /// The first page starts at offset 1; with a page size of 100, later pages start at 101,
        /// 201 and so on, and resetList clears the old list first.
        /// </summary>
        private void LoadIssuesFirstPage(bool isFirstIssueLoad = false)
        {
            IssuesActualSkip = 1;
            LoadIssues(IssuesActualSkip, IssuesActualPageTake, true, isFirstIssueLoad);
        }

        private void LoadIssuesNextPage()
        {
            // Appends the next page to the list without clearing it.
            IssuesActualSkip += IssuesActualPageTake;
            LoadIssues(IssuesActualSkip, IssuesActualPageTake, false);
        }

        /// <summary>
        /// Does nothing without a user. The window is opened at ContextIdle priority on the calling
        /// thread's dispatcher, and holding left Shift at that moment opens the settings with the
        /// view-in-model debug setting enabled. A cancelled dialog changes nothing.
        /// </summary>
        public void OpenSettingsView()
        {
            if (CurrentUser == null)
            {
                return;
            }

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                bool settingsAccepted;

                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    var settingsViewModel = IocContainer.Instance.Resolve<UserApplicationSettingsViewModel>();
                    settingsViewModel.IsViewInModelDebugSettingEnabled = true;
                    settingsAccepted = windowManager.ShowModalWindow<UserApplicationSettingsView>(settingsViewModel);
                }
                else
                {
                    settingsAccepted = windowManager.ShowModalWindow<UserApplicationSettingsView, UserApplicationSettingsViewModel>();
                }

                if (!settingsAccepted)
                {
                    return;
                }

                // After accepted settings, the clipping availability is re-read and listeners are
                // told that the settings changed.
                OnPropertyChanged(nameof(CanSeeFilterIssuesBaseOnClipping));
                UserApplicationSettingsChanged?.Invoke(this, EventArgs.Empty);
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Forces the toggle into its deselect branch; the toggle then flips the flag to false, so
        /// the next toggle selects.
        /// </summary>
        private void DeselectAllIssues()
        {
            areAllIssuesSelected = true;
            ToggleIssuesSelection();
        }

        /// <summary>
        /// With the flag true, every issue is deselected, hidden ones included; otherwise only
        /// visible issues are selected. The flag flips either way, even when there are no issues.
        /// </summary>
        private void ToggleIssuesSelection()
        {
            foreach (var issue in Issues)
            {
                if (areAllIssuesSelected)
                {
                    issue.DeselectIssue();
                }
                else if (issue.IsVisible)
                {
                    issue.SelectIssue();
                }
            }

            areAllIssuesSelected = !areAllIssuesSelected;
        }

        /// <summary>
        /// Called after visibility or selection changes. For example, 80 of 100 loaded issues
        /// visible gives IssueCount 80 and turns on the "x of y" label form.
        /// </summary>
        public void UpdateIssueCountFromVisibility()
        {
            issueClippedOrSelected = Issues.Any(i => !i.IsVisible || i.IsSelected);
            IssueCount = Issues.Count(i => i.IsVisible);
        }

        /// <summary>
        /// Failures of the save are not retried; they log the user out and show the error.
        /// </summary>
        private async void SaveUserAddinSetting()
        {
            try
            {
                await ApiClient.SaveUserAddinSettings(apiContextFactory.CreateHubApiContext(),
                    CurrentUser.UserAddinSettings);
            }
            catch (Exception e)
            {
                await TryLogout(e);
            }
        }

        /// <summary>
        /// Runs on each project selection. It clears the filter state and the project, reloads
        /// feature flags when both hub and project are set, and loads details before the issues,
        /// because FillIssueList needs the priority, type and status lists. Any failure logs the
        /// user out.
        /// </summary>
        private async void LoadProjectAndIssues()
        {
            try
            {
                FilteringOn = false;
                DisplayFilter = false;
                isProjectFirstLoadAfterSelection = true;
                Project = null;

                if (selectedHub != null && selectedProject != null)
                {
                    await FeatureFlagsCache.Reload();
                }

                FilterOptions.ResetFilter();
                FilterOptions.ResetSortInfo();
                FilterOptions.ResetLabels();
                IssueDetailsViewModel = null;

                await LoadProjectDetailsTask();
                await VisibleClashSpheres.LoadSphereCacheFromSavedModel();

                // The sphere cache is loaded and then every sphere is deleted, so a newly chosen
                // project starts with no visible clash spheres.
                VisibleClashSpheres.DeleteSpheres(VisibleClashSpheres.GetAllKeys());
                LoadIssuesFirstPage(isFirstIssueLoad: true);
            }
            catch (Exception e)
            {
                await TryLogout(e);
            }
        }

        /// <summary>
        /// Logs out first and then shows the original error. If the logout fails for lack of
        /// connectivity, that exception is shown instead of the original one; other logout failures
        /// propagate to the caller.
        /// </summary>
        private async Task TryLogout(System.Exception exception)
        {
            try
            {
                await sessionManager.Logout();
                dialogService.DisplayUnhandledException(Properties.Resources.Error_Unexpected, exception,
                    Dispatcher);
            }
            catch (ConnectivityFailureException logoutExceptionDueToNoConnectivity)
            {
                dialogService.DisplayUnhandledException(Properties.Resources.Error_Unexpected,
                    logoutExceptionDueToNoConnectivity);
            }
        }

        /// <summary>
        /// An async void wrapper used by the refresh, apply and reset paths; any failure in loading
        /// details ends in TryLogout.
        /// </summary>
        private async void LoadProjectDetails()
        {
            try
            {
                await LoadProjectDetailsTask();
            }
            catch (System.Exception e)
            {
                await TryLogout(e);
            }
        }

        private async Task LoadProjectDetailsTask()
        {
            try
            {
                // Set before the null check, so the finally block clears it on the early return as
                // well.
                ProjectSettingsLoading = true;
                if (SelectedProject == null)
                {
                    return;
                }

                var projectDetails = await GetProjectDetailsAsync();
                // Project must be assigned before the Load calls below, which read
                // Project.ProjectDetail directly.
                Project = new ProjectDetailModel(projectDetails);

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

                // If the current user is not in ProjectUsers, First throws inside the
                // continuation; the await rethrows it, so callers end in TryLogout.
                // LoadProjectUsers reports its own errors, in which case ProjectUsers can still
                // hold the previous list.
                await LoadProjectUsers()
                    .ContinueWith(task =>
                    {
                        if (CurrentUser == null ||
                            SelectedProject == null) return; // if still loading the project, no issue

                        SelectedProject.ProjectUser = ProjectUsers.First(pu => pu.User.Id == CurrentUser.Id);
                        SelectedProject.Role = SelectedProject.ProjectUser.Role;
                    });
                
                // The provider receives the details after the role update above.
                currentProjectAndHubProvider.SetSelectedProjectDetails(Project);
                await LoadProjectUserTemplates();

                // The default template is applied after UserTemplates has been refilled, and only
                // once per project selection.
                if (isProjectFirstLoadAfterSelection)
                {
                    isProjectFirstLoadAfterSelection = false;
                    FillDefaultTemplateOnFirstProjectLoadAfterSelection();
                }
            }
            finally
            {
                ProjectSettingsLoading = false;
            }
        }

        /// <summary>
        /// Needs ProjectUser, which is set by the continuation in LoadProjectDetailsTask; without a
        /// default template id, the filter is left as it is.
        /// </summary>
        private void FillDefaultTemplateOnFirstProjectLoadAfterSelection()
        {
            if (SelectedProject?.ProjectUser?.DefaultIssueFilterTemplateId != null)
            {
                this.FilterOptions.FillDefaultTemplate(SelectedProject.ProjectUser.DefaultIssueFilterTemplateId.Value);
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

        /// <summary>
        /// Priorities keep the server's order, unlike the other lookup lists, which are sorted by
        /// name.
        /// </summary>
        private void LoadProjectPriorities()
        {
            ProjectPriorities.Clear();
            ProjectPriorities.AddRange(Project.ProjectDetail.Priorities);
            AssignNewValuesToFilter(ProjectPriorities, FilterOptions.ProjectPriority, FilterOptions.SelectedPriority);
        }

        /// <summary>
        /// Only the allowed statuses, sorted by name; FillIssueList uses them to convert issues,
        /// while the status filter uses AllProjectStatuses.
        /// </summary>
        private void LoadAllowedProjectStatus()
        {
            ProjectStatus.Clear();
            ProjectStatus.AddRange(Project.ProjectDetail.Statuses.OrderBy(x => x.Name));
        }

        /// <summary>
        /// This is a separate API call, and it is awaited between the synchronous list loads.
        /// </summary>
        private async Task LoadAllProjectStatuses()
        {
            var projectApiContext = apiContextFactory.CreateProjectApiContext();
            var projectStatuses = await ApiClient.GetAllProjectStatuses(projectApiContext);

            AllProjectStatuses.Clear();
            AllProjectStatuses.AddRange(projectStatuses);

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
            ProjectAttributes.Clear();
            ProjectAttributes.AddRange(Project.ProjectDetail.ProjectCustomAttributes);
            AssignNewValuesToFilter(ProjectAttributes, FilterOptions.ProjectAttributeFilterViewModels);
        }

        /// <summary>
        /// Rebuilds the attribute filter view models but reuses the previous instance for any
        /// attribute id already present, so entries the user made survive. For example, previous
        /// ids {5, 7} and new ids {5, 9} keep the old view model for 5, create one for 9 and drop
        /// 7.
        /// </summary>
        private static void AssignNewValuesToFilter(ObservableCollection<ProjectAttributeDetail> newValues,
            ObservableCollection<ProjectAttributeBaseViewModel> filterItemsSource)
        {
            var newViewModels = ProjectAttributeFactory.GenerateProjectAttributeFilterViewModels(newValues);

            for (int i = 0; i < newViewModels.Count; i++)
            {
                var newVal = newViewModels[i];
                var previousVal = filterItemsSource.FirstOrDefault(z => z.ProjectAttribute.Id == newVal.ProjectAttribute.Id);
                if (previousVal != null)
                {
                    newViewModels[i] = previousVal;
                }
            }

            filterItemsSource.Clear();
            filterItemsSource.AddRange(newViewModels);
        }

        /// <summary>
        /// Replaces the filter choices and keeps a selection only when its id still exists. For
        /// example, selected ids {2, 4} with new values {1, 2, 3} leave only 2 selected, as the new
        /// instance.
        /// </summary>
        private static void AssignNewValuesToFilter<T>(ObservableCollection<T> newValues,
            ObservableCollection<T> filterItemsSource,
            ObservableCollection<T> filterSelectedItems)
            where T : NamedItemId
        {
            // The selection is copied before it is cleared, because it is read again after the
            // source list is replaced.
            var previouslySelectedValues = filterSelectedItems.ToList();

            filterSelectedItems.Clear();
            filterItemsSource.Clear();
            filterItemsSource.AddRange(newValues);
            filterSelectedItems.AddRange(newValues.Where(newVal => previouslySelectedValues.Any(
                selectedVal => selectedVal.Id == newVal.Id)));
        }

        /// <summary>
        /// The groups list in the project details is sorted in place, and a previous selection is
        /// kept only when it equals a group in the new list.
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
        /// Selected authors and assignees are kept by id across the reload. Without a project the
        /// user list stays empty, all selections are cleared and ProjectUsers keeps its previous
        /// value. Errors are reported, not thrown.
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
                    var projectUsers = await GetProjectUsersAsync();
                    FilterOptions.ProjectUsers.AddRange(projectUsers.Select(s => new FrontEndUserModel(s)));
                    ProjectUsers = projectUsers;
                }

                FilterOptions.SelectedAuthor.AddRange(FilterOptions.ProjectUsers.Where(newVal => previouslySelectedAuthors.Any(
                    selectedVal => selectedVal.Id == newVal.Id)));
                FilterOptions.SelectedAssignedTo.AddRange(FilterOptions.ProjectUsers.Where(newVal =>
                    previouslySelectedAssignedTo.Any(
                        selectedVal => selectedVal.Id == newVal.Id)));
            }
            catch (Exception e)
            {
                OnAsyncException(new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// The result is a deferred LINQ query, so each enumeration of it, including the later
        /// search in ProjectUsers, converts the API models again.
        /// </summary>
        private async Task<IEnumerable<ProjectUser>> GetProjectUsersAsync()
        {
            var context = new ProjectApiContext(SelectedHub.Id, SelectedProject.Id);
            return (await ApiClient.GetProjectUsersAsync(context)).Select(x => x.ToIProjectUser());
        }

        /// <summary>
        /// The templates are cleared even when the load then fails; loaded templates are sorted by
        /// name.
        /// </summary>
        private async Task LoadProjectUserTemplates()
        {
            FilterOptions.UserTemplates.Clear();
            try
            {
                if (SelectedProject != null)
                {
                    var projectApiContext = new ProjectApiContext(SelectedHub.Id, selectedProject.Id);
                    var templates = await ApiClient.GetAllUserTemplates(projectApiContext);
                    FilterOptions.UserTemplates.AddRange(templates.Select(template => new UserTemplateModel(template)).OrderBy(x => x.Name));
                }
            }
            catch (Exception e)
            {
                OnAsyncException(new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Does nothing without a project. The issue is removed from the list only after the API
        /// call succeeds; a failed call propagates to the caller.
        /// </summary>
        public async Task ArchiveIssue(int issueId)
        {
            if (selectedProject != null)
            {
                var issueApiContext = new IssueApiContext(this.selectedHub.Id, this.selectedProject.Id, issueId);
                await ApiClient.ArchiveIssue(issueApiContext);
                RemoveIssueFromList(issueId);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke makes the removal run on the UI thread, whichever thread completed the
        /// archive. Only IssueCount is decreased; the server total stays the same.
        /// </summary>
        private void RemoveIssueFromList(int issueId)
        {
            Dispatcher.Invoke(delegate
            {
                var foundIssue = Issues.FirstOrDefault(x => x.Issue.Id == issueId);
                if (foundIssue != null)
                {
                    Issues.Remove(foundIssue);
                    IssueCount--;
                }
            });
        }

        /// <summary>
        /// Virtual so derived view models can handle errors from the async loaders differently.
        /// </summary>
        protected virtual void OnAsyncException(ExceptionEventArgs e)
        {
            dialogService.DisplayUnhandledException(Properties.Resources.Error_Unhandled, e.Exception, Dispatcher);
        }

        public void RegisterApplicationCommand<T>(
            ApplicationCommandLocation commandLocation = ApplicationCommandLocation.AddButton)
            where T : ApplicationCommand
        {
            // The command comes from the container, so its own dependencies are injected before it
            // is registered.
            var command = IocContainer.Instance.Resolve<T>();
            RegisterApplicationCommand(command, commandLocation);
        }

        /// <summary>
        /// Only the AddButton location is handled; commands for any other location are not stored.
        /// </summary>
        public void RegisterApplicationCommand(ApplicationCommand applicationCommand,
            ApplicationCommandLocation commandLocation = ApplicationCommandLocation.AddButton)
        {
            if (commandLocation == ApplicationCommandLocation.AddButton)
            {
                this.AddButtonCommands.Add(applicationCommand);
                // Whichever add command runs last becomes the split button's default.
                applicationCommand.Executing += (s, e) =>
                {
                    this.SelectedSplitButtonCommand = (ApplicationCommand)s;
                };
            }
        }

        private void UserPointPicker_StartedPicking(object sender, EventArgs e)
        {
            pageNavigator.NavigateToPage<PointLocationOperationPage, PointLocationOperationViewModel>();
        }

        private void UserPointPicker_PickingDone(object sender, EventArgs e)
        {
            pageNavigator.NavigateToPage<IssuesList, JalsaBexViewModel>();
        }

        public void SetActiveUser(UserApiModel userModel)
        {
            // The CurrentUser setter raises change notifications, so the assignment is run through
            // OnUIThread.
            OnUIThread(() => CurrentUser = userModel);
        }

        /// <summary>
        /// A null hub yields a null user, which clears CurrentUser and skips credential migration.
        /// </summary>
        private async Task<UserApiModel> GetUserModelForTargetHub(HubDetail hub)
        {
            if (hub == null)
            {
                return null;
            }

            return new UserApiModel(await ApiClient.GetUserInfoWithAddinSettings(hub.Id, AddinReference.AddinType));
        }

        private void DisplayCompleteProfileWarning(IncompleteUserProfileException incompleteUserProfileException)
        {
            // The profile link is passed as both format arguments of the content text, and
            // hyperlinks are enabled so the link can be followed; the message is shown modally
            // over the main window.
            var messageArgs = new ShowMessageEventArgs(Properties.Resources.IncompleteUserProfileMainInstruction,
                Properties.Resources.ActionRequired,
                MessageType.Warning,
                MessageButton.Close,
                200)
            {
                ContentMessage = string.Format(
                    Properties.Resources.IncompleteUserProfileContent,
                    incompleteUserProfileException.CompleteProfileUrl,
                    incompleteUserProfileException.CompleteProfileUrl),
                EnableHyperlinks = true
            };

            dialogService.ShowModalMessage(messageArgs, windowManager.MainWindowHandle);
        }
    }
}
