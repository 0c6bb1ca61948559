/*
 * Holds the state of an issue filter panel: the choices offered for each issue property, the
 * user's current selections, date ranges, text terms, visibility and unlinked options, and the
 * sort field and direction. GetIssueFilter and GetIssueSortInfo turn these selections into request
 * objects, and SetAppliedFilters stores them as AppliedIssueFilter and AppliedIssueSortInfo. Saved
 * templates flow the other way: adding one to SelectedUserTemplate runs ApplyUserTemplate, which
 * resets everything and copies the template's ids, dates, texts, attribute values and sort
 * settings back into the selections. The offered lists and ProjectAttributeFilterViewModels need
 * to be filled, and InitializeSortElements called, before a template is applied, because both the
 * selections and the sort field are looked up in those lists. Labels show resource strings until
 * SetLabels supplies project-specific names.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Every setter raises OnPropertyChanged so bound controls refresh, and the collections are
    /// ObservableCollection so additions and clears also reach the view.
    /// </summary>
    public class FilterOptionsViewModel : ViewModel
    {
        #region Private Members
        /// <summary>
        /// UserTemplatesViewSource groups and sorts the collection held here when the constructor
        /// runs.
        /// </summary>
        private ObservableCollection<UserTemplateModel> userTemplates;

        /// <summary>
        /// Kept as a collection for binding, but only its first item is applied when it changes.
        /// </summary>
        private ObservableCollection<UserTemplateModel> selectedTemplate;

        private ObservableCollection<FrontEndUserModel> projectUsers;

        private ObservableCollection<FrontEndUserModel> selectedAssignedTo;

        private ObservableCollection<ProjectIssueStatus> selectedStatus;

        private ObservableCollection<SortByFieldModel> sortByList;

        private SortByDirection sortDirection;

        private SortByFieldModel sortField;

        private IssueVisibility selectedVisibility;

        private UnlinkedIssue selectedUnlinkedIssue;

        /// <summary>
        /// Backs ProjectStatus, the statuses offered for selection; the SelectedStatus setter
        /// replaces it with the collection it receives.
        /// </summary>
        private ObservableCollection<ProjectIssueStatus> status;

        private ObservableCollection<ProjectIssueType> projectType;

        private ObservableCollection<ProjectIssueType> selectedType;

        private ObservableCollection<ProjectIssuePriority> projectPriority;

        private ObservableCollection<ProjectIssuePriority> selectedPriority;

        private ObservableCollection<ProjectZone> projectZones;

        private ObservableCollection<ProjectZone> selectedZone;

        private ObservableCollection<ProjectPhase> projectPhases;

        private ObservableCollection<ProjectPhase> selectedPhase;

        private ObservableCollection<ProjectIssueDiscipline> projectDisciplines;

        private ObservableCollection<ProjectIssueDiscipline> selectedDisciplines;

        private ObservableCollection<ProjectTeam> projectTeams;

        private ObservableCollection<ProjectTeam> selectedTeams;

        private ObservableCollection<FrontEndUserModel> selectedAuthor;

        /// <summary>
        /// Groups are plain strings and are matched by string equality when a template is applied.
        /// </summary>
        private ObservableCollection<string> projectIssuesGroups;

        private ObservableCollection<string> selectedGroup;

        /// <summary>
        /// Each view model contributes one external attribute filter in GetIssueFilter and one
        /// custom entry in the sort list.
        /// </summary>
        private ObservableCollection<ProjectAttributeBaseViewModel> projectAttributeFilterViewModels;

        private DateTime? selectedCreationDateStart;
        private DateTime? selectedCreationDateEnd;
        private DateTime? selectedDueDateStart;
        private DateTime? selectedDueDateEnd;

        private string term;
        private string description;

        /// <summary>
        /// Each label field stays null until SetLabels runs; while null, its property returns the
        /// matching resource string.
        /// </summary>
        private string assignedToLabel;
        private string statusLabel;
        private string typeLabel;
        private string priorityLabel;
        private string zoneLabel;
        private string phaseLabel;
        private string disciplineLabel;
        private string teamLabel;
        private string groupLabel;
        private string visibilityLabel;
        private string unlinkedIssueLabel;
        private string dueDateLabel;

        /// <summary>
        /// Only exposed for binding; GetIssueFilter reads SelectedUnlinkedIssue whether or not this
        /// flag is set.
        /// </summary>
        private bool isUnlinkedIssueFeatureEnabled;
        #endregion

        #region Command Method Parameters
        /// <summary>
        /// The constructor leaves this null; the owner of the view model assigns it.
        /// </summary>
        public ICommand ApplyFilterCommand { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the collection's own sender and arguments whenever items are added to
        /// ProjectAttributeFilterViewModels.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ProjectAttributeAdded;

        /// <summary>
        /// Raised only for a Reset action, which Clear produces; removing, replacing or moving
        /// single items raises neither event.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ProjectAttributeCleared;
        #endregion

        #region Public Properties

        /// <summary>
        /// FillDefaultTemplate walks this view, so it sees the templates in the grouped and sorted
        /// order set in the constructor.
        /// </summary>
        public ICollectionView UserTemplatesViewSource { get; }
        /// <summary>
        /// Set by SetAppliedFilters from freshly built lists, so editing the selections afterwards
        /// leaves it unchanged until the next call.
        /// </summary>
        public IssueFilter AppliedIssueFilter { get; set; }

        /// <summary>
        /// Set together with AppliedIssueFilter; it keeps the sort that was active at that moment.
        /// </summary>
        public IssueSortInfos AppliedIssueSortInfo { get; set; }

        public ObservableCollection<ProjectAttributeBaseViewModel> ProjectAttributeFilterViewModels
        {
            get
            {
                return projectAttributeFilterViewModels;
            }
            set
            {
                projectAttributeFilterViewModels = value;
                OnPropertyChanged(nameof(ProjectAttributeFilterViewModels));
            }
        }

        public ObservableCollection<UserTemplateModel> UserTemplates
        {
            get
            {
                return userTemplates;
            }
            set
            {
                userTemplates = value;
                OnPropertyChanged(nameof(UserTemplates));
            }
        }
        public ObservableCollection<UserTemplateModel> SelectedUserTemplate
        {
            get
            {
                return selectedTemplate;
            }
            set
            {
                selectedTemplate = value;
                OnPropertyChanged(nameof(SelectedUserTemplate));
            }
        }
        public ICommand ResetFilterCommand { get; set; }

        public SortByFieldModel SortField
        {
            get => sortField;
            set
            {
                sortField = value;
                OnPropertyChanged(nameof(SortField));
            }
        }

        public ObservableCollection<SortByFieldModel> SortByList
        {
            get
            {
                return sortByList;
            }
            set
            {
                sortByList = value;
                OnPropertyChanged(nameof(SortByList));
            }
        }

        public SortByDirection SortDirection
        {
            get => sortDirection;
            set
            {
                sortDirection = value;
                OnPropertyChanged(nameof(SortDirection));
            }
        }

        public List<SortByDirection> SortDirectionList { get; set; }

        public IssueVisibility SelectedVisibility
        {
            get
            {
                return selectedVisibility;
            }
            set
            {
                selectedVisibility = value;
                OnPropertyChanged(nameof(SelectedVisibility));
            }
        }

        public UnlinkedIssue SelectedUnlinkedIssue
        {
            get
            {
                return selectedUnlinkedIssue;
            }
            set
            {
                selectedUnlinkedIssue = value;
                OnPropertyChanged(nameof(SelectedUnlinkedIssue));
            }
        }

        public List<IssueVisibility> IssueVisibilityList { get; set; }
        public List<UnlinkedIssue> UnlinkedIssueList { get; set; }
        public string VisibilityLabel
        {
            // A null field falls back to the resource text, so ResetLabels restores the default
            // caption just by clearing the field.
            get => visibilityLabel ?? Properties.Resources.FilterControl_Label_Visibility;
            private set
            {
                visibilityLabel = value;
                OnPropertyChanged(nameof(VisibilityLabel));
            }
        }

        public string UnlinkedIssueLabel
        {
            get => unlinkedIssueLabel ?? Properties.Resources.FilterControl_Label_UnlinkedIssue;
            private set
            {
                unlinkedIssueLabel = value;
                OnPropertyChanged(nameof(UnlinkedIssueLabel));
            }
        }

        /// <summary>
        /// The setter is private and raises no notification, so the collection assigned in the
        /// constructor is the one ProjectUsersCollectionView sorts.
        /// </summary>
        public ObservableCollection<FrontEndUserModel> ProjectUsers
        {
            get
            {
                return projectUsers;
            }
            private set
            {
                projectUsers = value;
            }
        }

        /// <summary>
        /// The constructor points this at the default view of ProjectUsers, sorted by
        /// ConcatenateNameAndEmail ascending; assigning another view drops that sorting.
        /// </summary>
        public ICollectionView ProjectUsersCollectionView { get; set; }

        public string AssignedToLabel
        {
            get => assignedToLabel ?? Properties.Resources.FilterControl_Label_AssignedTo;
            private set
            {
                assignedToLabel = value;
                OnPropertyChanged(nameof(AssignedToLabel));
            }
        }
        public ObservableCollection<FrontEndUserModel> SelectedAssignedTo
        {
            get
            {
                return selectedAssignedTo;
            }
            set
            {
                selectedAssignedTo = value;
                OnPropertyChanged(nameof(SelectedAssignedTo));
            }
        }

        public ObservableCollection<ProjectIssueStatus> ProjectStatus
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                OnPropertyChanged(nameof(ProjectStatus));
            }
        }

        public string StatusLabel
        {
            get => statusLabel ?? Properties.Resources.FilterControl_Label_Status;
            private set
            {
                statusLabel = value;
                OnPropertyChanged(nameof(StatusLabel));
            }
        }
        /// <summary>
        /// Assigning this property also makes ProjectStatus the very same collection, so offered
        /// and selected statuses then share one object until ProjectStatus is assigned again.
        /// </summary>
        public ObservableCollection<ProjectIssueStatus> SelectedStatus
        {
            get
            {
                return selectedStatus;
            }
            set
            {
                selectedStatus = value;
                ProjectStatus = selectedStatus;      // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedStatus));
            }
        }

        public ObservableCollection<ProjectIssueType> ProjectType
        {
            get
            {
                return projectType;
            }
            set
            {
                projectType = value;
                OnPropertyChanged(nameof(ProjectType));
            }
        }

        public string TypeLabel
        {
            get => typeLabel ?? Properties.Resources.FilterControl_Label_Type;
            private set
            {
                typeLabel = value;
                OnPropertyChanged(nameof(TypeLabel));
            }
        }
        /// <summary>
        /// Same pairing as SelectedStatus: the setter also points ProjectType at the assigned
        /// collection.
        /// </summary>
        public ObservableCollection<ProjectIssueType> SelectedType
        {
            get
            {
                return selectedType;
            }
            set
            {
                selectedType = value;
                ProjectType = selectedType;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedType));
            }
        }
        public ObservableCollection<ProjectIssuePriority> ProjectPriority
        {
            get
            {
                return projectPriority;
            }
            set
            {
                projectPriority = value;
                OnPropertyChanged(nameof(ProjectPriority));
            }
        }

        public string PriorityLabel
        {
            get => priorityLabel ?? Properties.Resources.FilterControl_Label_Priority;
            private set
            {
                priorityLabel = value;
                OnPropertyChanged(nameof(PriorityLabel));
            }
        }
        public ObservableCollection<ProjectIssuePriority> SelectedPriority
        {
            get
            {
                return selectedPriority;
            }
            set
            {
                selectedPriority = value;
                ProjectPriority = selectedPriority;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedPriority));
            }
        }

        public ObservableCollection<ProjectZone> ProjectZones
        {
            get
            {
                return projectZones;
            }
            set
            {
                projectZones = value;
                OnPropertyChanged(nameof(ProjectZones));
            }
        }
        public string ZoneLabel
        {
            get => zoneLabel ?? Properties.Resources.FilterControl_Label_Zone;
            private set
            {
                zoneLabel = value;
                OnPropertyChanged(nameof(ZoneLabel));
            }
        }
        /// <summary>
        /// Same pairing as SelectedStatus, here between SelectedZone and ProjectZones.
        /// </summary>
        public ObservableCollection<ProjectZone> SelectedZone
        {
            get
            {
                return selectedZone;
            }
            set
            {
                selectedZone = value;
                ProjectZones = selectedZone;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter

                OnPropertyChanged(nameof(SelectedZone));
            }
        }

        public ObservableCollection<ProjectPhase> ProjectPhases
        {
            get
            {
                return projectPhases;
            }
            set
            {
                projectPhases = value;
                OnPropertyChanged(nameof(ProjectPhases));
            }
        }
        public string PhaseLabel
        {
            get => phaseLabel ?? Properties.Resources.FilterControl_Label_Phase;
            private set
            {
                phaseLabel = value;
                OnPropertyChanged(nameof(PhaseLabel));
            }
        }
        public ObservableCollection<ProjectPhase> SelectedPhase
        {
            get
            {
                return selectedPhase;
            }
            set
            {
                selectedPhase = value;
                ProjectPhases = selectedPhase;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedPhase));
            }
        }

        public ObservableCollection<ProjectIssueDiscipline> ProjectDisciplines
        {
            get
            {
                return projectDisciplines;
            }
            set
            {
                projectDisciplines = value;
                OnPropertyChanged(nameof(ProjectDisciplines));
            }
        }
        public string DisciplineLabel
        {
            get => disciplineLabel ?? Properties.Resources.FilterControl_Label_Discipline;
            private set
            {
                disciplineLabel = value;
                OnPropertyChanged(nameof(DisciplineLabel));
            }
        }
        /// <summary>
        /// Disciplines picked here are sent to the server as LabelIds by GetIssueFilter.
        /// </summary>
        public ObservableCollection<ProjectIssueDiscipline> SelectedDisciplines
        {
            get
            {
                return selectedDisciplines;
            }
            set
            {
                selectedDisciplines = value;
                ProjectDisciplines = selectedDisciplines;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedDisciplines));
            }
        }

        public ObservableCollection<ProjectTeam> ProjectTeams
        {
            get
            {
                return projectTeams;
            }
            set
            {
                projectTeams = value;
                OnPropertyChanged(nameof(ProjectTeams));
            }
        }
        public string TeamLabel
        {
            get => teamLabel ?? Properties.Resources.FilterControl_Label_Teams;
            private set
            {
                teamLabel = value;
                OnPropertyChanged(nameof(TeamLabel));
            }
        }
        /// <summary>
        /// Teams picked here are restored from a template's ConfidentialityIds.
        /// </summary>
        public ObservableCollection<ProjectTeam> SelectedTeams
        {
            get
            {
                return selectedTeams;
            }
            set
            {
                selectedTeams = value;
                ProjectTeams = selectedTeams;     // This is to make sure that the control is updated, when back action is happened to set the value from stored filter
                OnPropertyChanged(nameof(SelectedTeams));
            }
        }

        public ObservableCollection<string> ProjectIssuesGroups
        {
            get
            {
                return projectIssuesGroups;
            }
            set
            {
                projectIssuesGroups = value;
                OnPropertyChanged(nameof(ProjectIssuesGroups));
            }
        }
        public string GroupLabel
        {
            get => groupLabel ?? Properties.Resources.FilterControl_Label_Group;
            private set
            {
                groupLabel = value;
                OnPropertyChanged(nameof(GroupLabel));
            }
        }
        /// <summary>
        /// Unlike most selection setters, this one leaves ProjectIssuesGroups untouched.
        /// </summary>
        public ObservableCollection<string> SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        /// <summary>
        /// Drawn from the same ProjectUsers list as SelectedAssignedTo; users without an Id are
        /// skipped when the filter is built.
        /// </summary>
        public ObservableCollection<FrontEndUserModel> SelectedAuthor
        {
            get
            {
                return selectedAuthor;
            }
            set
            {
                selectedAuthor = value;
                OnPropertyChanged(nameof(SelectedAuthor));
            }
        }

        /// <summary>
        /// GetIssueFilter converts this start bound to UTC without changing its time of day.
        /// </summary>
        public DateTime? SelectedCreationDateStart
        {
            get
            {
                return selectedCreationDateStart;
            }
            set
            {
                selectedCreationDateStart = value;
                OnPropertyChanged(nameof(SelectedCreationDateStart));
            }
        }
        /// <summary>
        /// GetIssueFilter stretches this end bound to the last second of the chosen day before
        /// converting it to UTC.
        /// </summary>
        public DateTime? SelectedCreationDateEnd
        {
            get
            {
                return selectedCreationDateEnd;
            }
            set
            {
                selectedCreationDateEnd = value;
                OnPropertyChanged(nameof(SelectedCreationDateEnd));
            }
        }

        public string DueDateLabel
        {
            get => dueDateLabel ?? Properties.Resources.FilterControl_Label_DueDate;
            private set
            {
                dueDateLabel = value;
                OnPropertyChanged(nameof(DueDateLabel));
            }
        }
        /// <summary>
        /// Handled exactly like the creation date range, with the end stretched to the whole day.
        /// </summary>
        public DateTime? SelectedDueDateStart
        {
            get
            {
                return selectedDueDateStart;
            }
            set
            {
                selectedDueDateStart = value;
                OnPropertyChanged(nameof(SelectedDueDateStart));
            }
        }
        public DateTime? SelectedDueDateEnd
        {
            get
            {
                return selectedDueDateEnd;
            }
            set
            {
                selectedDueDateEnd = value;
                OnPropertyChanged(nameof(SelectedDueDateEnd));
            }
        }

        /// <summary>
        /// Copied as is into the filter; ResetFilter sets it to an empty string, not null.
        /// </summary>
        public string Term
        {
            get
            {
                return term;
            }
            set
            {
                term = value;
                OnPropertyChanged(nameof(Term));
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public bool IsUnlinkedIssueFeatureEnabled
        {
            get => isUnlinkedIssueFeatureEnabled;
            set
            {
                isUnlinkedIssueFeatureEnabled = value;
                OnPropertyChanged(nameof(IsUnlinkedIssueFeatureEnabled));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Handles the necessary setup of the viewmodel.
        /// </summary>
        public FilterOptionsViewModel()
        {
            // Every collection is created empty, so Any, Clear and the CollectionChanged hooks
            // below never meet null.
            UserTemplates = [];
            SelectedUserTemplate = [];
            ProjectUsers = [];
            SelectedAssignedTo = [];
            // Each Selected property is assigned before its Project counterpart because the
            // selection setter also replaces the offered list; the later assignment gives the two
            // separate collections.
            SelectedStatus = [];
            ProjectStatus = [];
            SelectedType = [];
            ProjectType = [];
            SelectedPriority = [];
            ProjectPriority = [];
            SelectedZone = [];
            ProjectZones = [];
            SelectedPhase = [];
            ProjectPhases = [];
            SelectedDisciplines = [];
            ProjectDisciplines = [];
            SelectedTeams = [];
            ProjectTeams = [];
            SelectedAuthor = [];
            ProjectIssuesGroups = [];
            SelectedGroup = [];

            // All is listed first and is also the value ResetFilter selects.
            IssueVisibilityList = new List<IssueVisibility>()
            {
                IssueVisibility.All, IssueVisibility.Private, IssueVisibility.Public
            };

            UnlinkedIssueList = new List<UnlinkedIssue>()
            {
                UnlinkedIssue.All, UnlinkedIssue.Yes, UnlinkedIssue.No
            };

            ProjectAttributeFilterViewModels = [];

            // GetDefaultView returns the same shared view for the same collection, so any other
            // binding to ProjectUsers gets this sorting too.
            ProjectUsersCollectionView = CollectionViewSource.GetDefaultView(projectUsers);

            ProjectUsersCollectionView.SortDescriptions.Add(new SortDescription(nameof(FrontEndUserModel.ConcatenateNameAndEmail), ListSortDirection.Ascending));

            // Templates are grouped by IsSharedDescription and sorted by that key and then by
            // Name, so groups and the names inside them appear alphabetically.
            UserTemplatesViewSource = CollectionViewSource.GetDefaultView(userTemplates);
            UserTemplatesViewSource.GroupDescriptions.Add(new PropertyGroupDescription(nameof(UserTemplateModel.IsSharedDescription)));
            UserTemplatesViewSource.SortDescriptions.Add(new SortDescription(nameof(UserTemplateModel.IsSharedDescription), ListSortDirection.Ascending));
            UserTemplatesViewSource.SortDescriptions.Add(new SortDescription(nameof(UserTemplateModel.Name), ListSortDirection.Ascending));

            // Clear raises a Reset that leaves the collection empty and so applies nothing; an Add
            // applies the first item, which makes FillDefaultTemplate's Clear-then-Add apply the
            // chosen template once.
            SelectedUserTemplate.CollectionChanged += (sender, args) =>
            {
                if (SelectedUserTemplate.Any())
                {
                    ApplyUserTemplate(SelectedUserTemplate.FirstOrDefault());
                }
            };

            // This handler is attached to the collection created above; any other action, such as
            // Remove, is ignored.
            ProjectAttributeFilterViewModels.CollectionChanged += (sender, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        ProjectAttributeAdded?.Invoke(sender, e);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        ProjectAttributeCleared?.Invoke(sender, e);
                        break;
                }
            };

            // Starts empty and is filled by InitializeSortElements.
            SortByList = [];
            // Descending is listed before Ascending, while ResetSortInfo selects Ascending.
            SortDirectionList = new List<SortByDirection>(new[] { SortByDirection.Descending, SortByDirection.Ascending });

            // SortByList is still empty here, so ResetSortInfo leaves SortField null until
            // InitializeSortElements supplies the CreationDate entry.
            ResetFilter();

            ResetSortInfo();

            // Always executable; it clears both filter and sort but leaves SelectedUserTemplate
            // and the applied snapshots as they are.
            ResetFilterCommand = new RelayCommand(() =>
            {
                ResetFilter();
                ResetSortInfo();
            }, o => true);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds new filter and sort objects from the current selections and stores them, so the
        /// applied values stay fixed while the user keeps editing.
        /// </summary>
        public void SetAppliedFilters()
        {
            AppliedIssueFilter = GetIssueFilter();
            AppliedIssueSortInfo = GetIssueSortInfo();
        }

        /// <summary>
        /// Rebuilds the sort choices: one entry with id 0 for each SortByField value except
        /// CustomAttribute, plus one CustomAttribute entry for each project attribute view model,
        /// carrying that attribute's id. With two project attributes, for example, the list holds
        /// every built-in field plus two custom entries.
        /// </summary>
        public void InitializeSortElements(IList<ProjectSystemAttributeName> projectSystemAttributeNames)
        {
            // The current choice is kept, so a rebuild does not undo the user's sort field; the
            // CreationDate entry is used only when nothing was chosen.
            var currentValue = SortField;

            var newList = new List<SortByFieldModel>();
            newList.AddRange(Enum.GetValues<SortByField>().Where(z => z != SortByField.CustomAttribute).Select(sortEnum => new SortByFieldModel(sortEnum.DisplayName(), sortEnum, 0)));
            newList.AddRange(ProjectAttributeFilterViewModels.Select(x => new SortByFieldModel(x.ProjectAttribute.Name, SortByField.CustomAttribute, x.ProjectAttribute.Id)));

            // Each entry gets its project-specific label from projectSystemAttributeNames, looked
            // up by its SortByField value.
            newList.ForEach(f => f.CustomAttributeName = projectSystemAttributeNames.GetLabel(f.SortByFieldValue));

            // A new collection replaces the old one, and the property change makes bound lists
            // pick it up.
            SortByList = new ObservableCollection<SortByFieldModel>(newList.OrderBy(z => z.AttributeName));

            // If no entry matches CreationDate's display name, SortField stays null and
            // GetIssueSortInfo still sends CreationDate.
            SortField = currentValue ?? GetSortByFieldModelFromList(SortByField.CreationDate);
        }

        /// <summary>
        /// Converts the selections into an IssueFilter; each non-empty selection is copied into a
        /// new list, so the filter does not follow later UI changes.
        /// </summary>
        private IssueFilter GetIssueFilter()
        {
            // An empty selection gives null rather than an empty list. Users whose Id is null are
            // dropped, so selecting only such users gives an empty list, not null.
            var issueFilter = new IssueFilter
            {
                AssignedToUserId = SelectedAssignedTo.Any() ? SelectedAssignedTo.Where(w => w.Id.HasValue).Select(u => u.Id.Value).ToList() : null,
                StatusIds = SelectedStatus.Any() ? SelectedStatus.Select(s => s.Id).ToList() : null,
                TypeIds = SelectedType.Any() ? SelectedType.Select(x => x.Id).ToList() : null,
                PriorityIds = SelectedPriority.Any() ? SelectedPriority.Select(x => x.Id).ToList() : null,
                ProjectZoneIds = SelectedZone.Any() ? SelectedZone.Select(x => x.Id).ToList() : null,
                ProjectPhaseIds = SelectedPhase.Any() ? SelectedPhase.Select(x => x.Id).ToList() : null,
                LabelIds = SelectedDisciplines.Any() ? SelectedDisciplines.Select(x => x.Id).ToList() : null,
                TeamIds = SelectedTeams.Any() ? SelectedTeams.Select(x => x.Id).ToList() : null,
                Group = SelectedGroup.Any() ? SelectedGroup.ToList() : null,
                AuthorUserId = SelectedAuthor.Any() ? SelectedAuthor.Where(w => w.Id.HasValue).Select(x => x.Id.Value).ToList() : null,
                Visibility = SelectedVisibility,
                IsUnlinked = ConvertUnlinkedIssueEnumToBool(SelectedUnlinkedIssue),
            };

            // A creation end day held as midnight becomes 23:59:59 of that day and is then
            // converted to UTC. A missing bound stays null, but the DateRange object itself is
            // always created.
            issueFilter.CreationDate = new DateRange
            {
                Start = SelectedCreationDateStart?.ToUniversalTime(),
                End = SelectedCreationDateEnd?.AddDays(1).AddSeconds(-1).ToUniversalTime()     // To include the whole selected day
            };
            issueFilter.DueDate = new DateRange
            {
                Start = SelectedDueDateStart?.ToUniversalTime(),
                End = SelectedDueDateEnd?.AddDays(1).AddSeconds(-1).ToUniversalTime()     // To include the whole selected day
            };

            // Text fields are passed even when empty; after ResetFilter they are empty strings.
            issueFilter.Term = Term;
            issueFilter.Description = Description;

            // Each attribute view model converts its own selection, and those returning null are
            // left out, so the list may be empty but is never null.
            issueFilter.ProjectAttributes = ProjectAttributeFilterViewModels.Select(x => x.ToExternalProjectAttribute()).Where(value => value != null).ToList();

            return issueFilter;
        }

        /// <summary>
        /// Yes maps to true and No to false; All, or any other value, maps to null.
        /// </summary>
        private static bool? ConvertUnlinkedIssueEnumToBool(UnlinkedIssue unlinked)
        {
            return unlinked switch
            {
                UnlinkedIssue.No => false,
                UnlinkedIssue.Yes => true,
                _ => null,
            };
        }

        /// <summary>
        /// Reverses the method above: null gives All, so each of the three values survives a round
        /// trip.
        /// </summary>
        private static UnlinkedIssue ConvertBoolToUnlinkedIssueEnum(bool? unlinked)
        {
            return !unlinked.HasValue
                ? UnlinkedIssue.All
                : unlinked.Value ? UnlinkedIssue.Yes : UnlinkedIssue.No;
        }

        /// <summary>
        /// A null SortField, as before InitializeSortElements runs, still yields CreationDate with
        /// the current direction.
        /// </summary>
        private IssueSortInfos GetIssueSortInfo()
        {
            return new IssueSortInfos()
            {
                SortDirection = SortDirection,
                SortField = SortField?.SortByFieldValue ?? SortByField.CreationDate,
                CustomAttributeId = SortField?.SortByFieldValue == SortByField.CustomAttribute ?
                                    SortField.CustomAttributeId : 0      // Beacuse there are some field that does not have any attribute id (enums)
            };
        }

        /// <summary>
        /// Clears the selections, dates and texts, restores All for visibility and unlinked, and
        /// asks each attribute view model to clear its own choice; the offered lists and sort
        /// settings are not touched.
        /// </summary>
        public void ResetFilter()
        {
            SelectedStatus.Clear();
            SelectedAssignedTo.Clear();
            SelectedAuthor.Clear();
            SelectedGroup.Clear();
            SelectedDisciplines.Clear();
            SelectedPhase.Clear();
            SelectedPriority.Clear();
            SelectedStatus.Clear();
            SelectedTeams.Clear();
            SelectedType.Clear();
            SelectedZone.Clear();

            SelectedCreationDateStart = null;
            SelectedCreationDateEnd = null;
            SelectedDueDateStart = null;
            SelectedDueDateEnd = null;

            SelectedVisibility = IssueVisibility.All;
            SelectedUnlinkedIssue = UnlinkedIssue.All;

            Term = "";
            Description = "";

            ClearProjectAttributeSelectedElements();
        }

        /// <summary>
        /// Each view model clears only its selection; the view models themselves stay in the
        /// collection, so ProjectAttributeCleared is not raised.
        /// </summary>
        private void ClearProjectAttributeSelectedElements()
        {
            foreach (var viewItem in ProjectAttributeFilterViewModels)
            {
                viewItem.ClearSelectedElement();
            }
        }

        /// <summary>
        /// With an empty SortByList the field becomes null, which GetIssueSortInfo treats as
        /// CreationDate.
        /// </summary>
        public void ResetSortInfo()
        {
            SortDirection = SortByDirection.Ascending;
            SortField = GetDefaultSortByFieldModel();
        }

        /// <summary>
        /// A null argument gets the CreationDate default; otherwise the entry is looked up by the
        /// enum's display name.
        /// </summary>
        public SortByFieldModel GetSortByFieldModel(SortByField? sortByField)
        {
            if (sortByField == null)
            {
                return GetDefaultSortByFieldModel();
            }

            return GetSortByFieldModelFromList(sortByField.Value);
        }

        private SortByFieldModel GetDefaultSortByFieldModel()
        {
            return GetSortByFieldModelFromList(SortByField.CreationDate);
        }

        /// <summary>
        /// SingleOrDefault gives null when no AttributeName equals the display name and throws when
        /// more than one entry carries it.
        /// </summary>
        private SortByFieldModel GetSortByFieldModelFromList(SortByField sortByField)
        {
            return SortByList.SingleOrDefault(x => x.AttributeName == sortByField.DisplayName());
        }

        /// <summary>
        /// Resets first, so anything the template leaves empty returns to its default instead of
        /// keeping earlier choices; a null template, or one without filter details, just clears
        /// everything.
        /// </summary>
        private void ApplyUserTemplate(UserTemplateModel userTemplate)
        {
            ResetFilter();
            ResetSortInfo();

            var userTemplateFilterDetails = userTemplate?.IssueFilterTemplate;

            if(userTemplateFilterDetails is null)
            {
                return;
            }

            ApplyCollectionFilters(userTemplateFilterDetails);
            ApplyDateFilters(userTemplateFilterDetails);
            ApplyTextFilters(userTemplateFilterDetails);
            // Each stored attribute value goes to the view model with the same attribute id.
            if (userTemplateFilterDetails.IssueFilterTemplateProjectAttributeValues.Count > 0)
                FillSelectedFiltersFromTemplate(userTemplateFilterDetails.IssueFilterTemplateProjectAttributeValues);

            // The stored visibility number is cast straight to IssueVisibility.
            SelectedVisibility = (IssueVisibility)userTemplateFilterDetails.Visibility.Value;
            SelectedUnlinkedIssue = ConvertBoolToUnlinkedIssueEnum(userTemplateFilterDetails.IsUnlinked);
            // An entry must match both the attribute id, which is 0 for built-in fields, and the
            // numeric field value: a template storing CustomAttribute with attribute id 7 selects
            // the custom entry built for attribute 7. With no match, SortField becomes null.
            SortField = SortByList.FirstOrDefault(x => x.CustomAttributeId == (userTemplateFilterDetails.SortProjectAttribute?.Id ?? 0)       // Beacuse there are some field that does not have any attribute id (enums)
                                                       && (int)x.SortByFieldValue == userTemplateFilterDetails.Field);
            // The stored number is cast straight to SortByDirection.
            SortDirection = (SortByDirection)userTemplateFilterDetails.Direction;
        }

        /// <summary>
        /// Selects only items already in the offered lists whose id appears in the template; ids
        /// with no matching item are ignored, so the offered lists need to be filled first.
        /// </summary>
        private void ApplyCollectionFilters(IssueFilterTemplateDetail filterTemplate)
        {
            if (filterTemplate.AssignedToUserIds.Count > 0)
                SelectedAssignedTo.AddRange(ProjectUsers.Where(user => filterTemplate.AssignedToUserIds.Any(selected => selected == user.Id)));

            if (filterTemplate.StatusIds.Count > 0)
                SelectedStatus.AddRange(ProjectStatus.Where(stat => filterTemplate.StatusIds.Any(selected => selected == stat.Id)));

            if (filterTemplate.TypeIds.Count > 0)
                SelectedType.AddRange(ProjectType.Where(type => filterTemplate.TypeIds.Any(selected => selected == type.Id)));

            if (filterTemplate.PriorityIds.Count > 0)
                SelectedPriority.AddRange(ProjectPriority.Where(priority => filterTemplate.PriorityIds.Any(selected => selected == priority.Id)));

            if (filterTemplate.ProjectZoneIds.Count > 0)
                SelectedZone.AddRange(ProjectZones.Where(zone => filterTemplate.ProjectZoneIds.Any(selected => selected == zone.Id)));

            if (filterTemplate.ProjectPhaseIds.Count > 0)
                SelectedPhase.AddRange(ProjectPhases.Where(phase => filterTemplate.ProjectPhaseIds.Any(selected => selected == phase.Id)));

            if (filterTemplate.DisciplineIds.Count > 0)
                SelectedDisciplines.AddRange(ProjectDisciplines.Where(label => filterTemplate.DisciplineIds.Any(selected => selected == label.Id)));

            // Teams are restored from the template's ConfidentialityIds.
            if (filterTemplate.ConfidentialityIds.Count > 0)
                SelectedTeams.AddRange(ProjectTeams.Where(team => filterTemplate.ConfidentialityIds.Any(selected => selected == team.Id)));

            // Groups match by plain string equality, so case and spacing must agree exactly.
            if (filterTemplate.IssueGroups.Count > 0)
                SelectedGroup.AddRange(ProjectIssuesGroups.Where(group => filterTemplate.IssueGroups.Any(selected => selected == group)));

            if (filterTemplate.AuthorUserIds.Count > 0)
                SelectedAuthor.AddRange(ProjectUsers.Where(user => filterTemplate.AuthorUserIds.Any(selected => selected == user.Id)));
        }

        /// <summary>
        /// Only dates the template holds are copied; the rest stay null from the preceding reset.
        /// </summary>
        private void ApplyDateFilters(IssueFilterTemplateDetail filterTemplate)
        {
            if (filterTemplate.CreationDateEnd.HasValue) SelectedCreationDateEnd = filterTemplate.CreationDateEnd;
            if (filterTemplate.CreationDateStart.HasValue) SelectedCreationDateStart = filterTemplate.CreationDateStart;
            if (filterTemplate.DueDateStart.HasValue) SelectedDueDateStart = filterTemplate.DueDateStart;
            if (filterTemplate.DueDateEnd.HasValue) SelectedDueDateEnd = filterTemplate.DueDateEnd;
        }

        /// <summary>
        /// Null or empty template text leaves the field at the empty string set by ResetFilter.
        /// </summary>
        private void ApplyTextFilters(IssueFilterTemplateDetail filterTemplate)
        {
            if (!string.IsNullOrEmpty(filterTemplate.Term)) Term = filterTemplate.Term;
            if (!string.IsNullOrEmpty(filterTemplate.Description)) Description = filterTemplate.Description;
        }

        /// <summary>
        /// Values with no view model of the same attribute id are skipped by the null-conditional
        /// call.
        /// </summary>
        private void FillSelectedFiltersFromTemplate(IEnumerable<IssueFilterTemplateProjectAttributeValue> filterTemplateAttributeValues)
        {
            foreach (var filterAttributeValue in filterTemplateAttributeValues)
            {
                ProjectAttributeFilterViewModels.FirstOrDefault(x => x.ProjectAttribute.Id == filterAttributeValue.ProjectAttribute?.Id)
                    ?.SetSelectedFiltersFromTemplate(filterAttributeValue);
            }
        }

        /// <summary>
        /// Walks the sorted view and selects the first template with the given id, replacing any
        /// current selection; the Add applies it through the CollectionChanged hook. If no template
        /// matches, the selection and filters stay as they are.
        /// </summary>
        public void FillDefaultTemplate(int defaultTemplateId)
        {
            foreach (var template in UserTemplatesViewSource)
            {
                if (((UserTemplateModel)template).Id == defaultTemplateId)
                {
                    SelectedUserTemplate.Clear();
                    SelectedUserTemplate.Add((UserTemplateModel)template);
                    break;
                }
            }
        }

        /// <summary>
        /// Clearing each label field makes its getter return the resource default again.
        /// </summary>
        public void ResetLabels()
        {
            AssignedToLabel = null;
            StatusLabel = null;
            TypeLabel = null;
            PriorityLabel = null;
            ZoneLabel = null;
            PhaseLabel = null;
            DisciplineLabel = null;
            TeamLabel = null;
            GroupLabel = null;
            DueDateLabel = null;
            VisibilityLabel = null;
            UnlinkedIssueLabel = null;
        }

        /// <summary>
        /// Labels come from the project's system attribute names, while UnlinkedIssueLabel is set
        /// to null so it keeps its resource text.
        /// </summary>
        public void SetLabels(IList<ProjectSystemAttributeName> projectSystemAttributeNames)
        {
            AssignedToLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.AssignedTo);
            StatusLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.IssueStatus);
            TypeLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.IssueType);
            PriorityLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Priority);
            ZoneLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Zone);
            PhaseLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Phase);
            DisciplineLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Disciplines);
            TeamLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Teams);
            GroupLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Group);
            VisibilityLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.Visibility);
            UnlinkedIssueLabel = null;
            DueDateLabel = projectSystemAttributeNames.GetLabel(ProjectSystemAttributeType.DueDate);
        }

        #endregion
    }
}
