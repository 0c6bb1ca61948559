/*
 * Holds the detail values shared by the issues in the create and edit dialogs, and keeps one
 * validation error up to date through SetError. The constructor builds one attribute view model
 * per project custom attribute and hooks each one so that any change revalidates. Every
 * selected-value setter, and every Set method that fills a collection, raises its change and then
 * calls ValidateIsEmpty. The Set methods look values up by id in the project's lists or in the
 * project users. Callers that set many values at once wrap them in BeginSetSelectedValues and
 * EndSetSelectedValues, so validation runs once at the end.
 */
using System.Collections.ObjectModel;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels.IssueProjectAttributes;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using IssueProjectAttribute = PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueProjectAttribute;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// The attributes of the issues being created, edited or multi-edited, chosen among the values of the project.
    /// Outside multi-edition (where an empty attribute is left unchanged) the attributes the project makes mandatory must be set.
    /// </summary>
    public class IssueDetailsViewModel : ViewModel
    {
        /// <summary>
        /// Users searched by SetSelectedUser and SetSelectedNotifiableEntities; both treat null as
        /// no users.
        /// </summary>
        private readonly IEnumerable<FrontEndUserModel> projectUsers;
        /// <summary>
        /// Fixed at construction and also pushed into every attribute view model; when false,
        /// ValidateIsEmpty always clears the error.
        /// </summary>
        private readonly bool validationEnabled;
        /// <summary>
        /// While true, ValidateIsEmpty does nothing, so a half-filled issue is never flagged in the
        /// middle of a batch.
        /// </summary>
        private bool isSettingSelectedValues;
        private ProjectDetailModel project;
        /// <summary>
        /// When shown and checked, the group counts as supplied even if Group is empty, so it no
        /// longer blocks validation.
        /// </summary>
        private UseGroupNameAsCheckbox useGroupAsCheckbox = new UseGroupNameAsCheckbox();
        private FrontEndUserModel selectedFrontEndUser;
        private ProjectIssueStatus selectedStatus;
        private ProjectIssueType selectedType;
        private ProjectIssuePriority selectedPriority;
        private ProjectPhase selectedProjectPhase;
        private ProjectZone selectedProjectZone;
        private DateTime? selectedDueDate;
        private string group;
        /// <summary>
        /// Read from the project settings in the constructor; assigning Project later does not
        /// recompute it, only the setter changes it.
        /// </summary>
        private bool groupRequired;
        private bool isRestricted;
        private VisibilityOption selectedVisibility;

        public IssueDetailsViewModel(string hubId, ProjectDetailModel project, IJalsaBexApiClient apiClient, IEnumerable<FrontEndUserModel> projectUsers, IssueEditMode editMode)
        {
            this.project = project;
            this.projectUsers = projectUsers;
            // Creation and single edition validate; only MultipleEdition turns validation off.
            validationEnabled = editMode != IssueEditMode.MultipleEdition;
            // ProjectSettings reads through Project, so this must come after project is assigned;
            // a null project or settings gives false.
            groupRequired = ProjectSettings?.IssueMandatoryAttributesIssueGroup == true;

            // A null project or project detail yields no custom attributes, leaving
            // IssueProjectAttributes empty.
            foreach (var attribute in project?.ProjectDetail?.ProjectCustomAttributes ?? [])
            {
                // An attribute is mandatory only when its id is in the settings' mandatory custom
                // attribute list; missing settings or list make it optional.
                bool isMandatory = ProjectSettings?.IssueMandatoryCustomAttributeId?.Contains(attribute.Id) == true;
                IssueProjectAttributeBaseViewModel attributeViewModel = attribute.Type == ProjectAttributeType.Predefined
                    ? new PredefinedAttributeCreateEditViewModel(isMandatory)
                    : new TextAttributeCreateEditViewModel(isMandatory);
                attributeViewModel.ProjectAttribute = new ProjectAttributeDetailModel(attribute);
                attributeViewModel.EnableValidation = validationEnabled;
                // Any property change on an attribute, whatever its name, reruns the whole
                // validation.
                attributeViewModel.PropertyChanged += (sender, args) => ValidateIsEmpty();
                IssueProjectAttributes.Add(attributeViewModel);
            }

            // Runs once at the start, so a new dialog whose mandatory values are empty opens
            // already flagged as invalid.
            ValidateIsEmpty();
        }

        public ProjectDetailModel Project
        {
            get => project;
            set
            {
                project = value;
                OnPropertyChanged(nameof(Project));
                // ProjectSettings is derived from Project, so bindings to it need their own
                // notification.
                OnPropertyChanged(nameof(ProjectSettings));
            }
        }

        public ProjectSettings ProjectSettings => Project?.ProjectDetail?.ProjectSettings;

        public UseGroupNameAsCheckbox UseGroupAsCheckbox
        {
            get => useGroupAsCheckbox;
            set
            {
                useGroupAsCheckbox = value;
                OnPropertyChanged(nameof(UseGroupAsCheckbox));
            }
        }

        public string AuthorEmail { get; set; }

        public string AuthorFullName { get; set; }

        public DateTime CreationDate { get; set; }

        public FrontEndUserModel SelectedFrontEndUser
        {
            get => selectedFrontEndUser;
            // Through OnSelectedValueChanged, each of these setters notifies and then revalidates,
            // since each value can be mandatory.
            set { selectedFrontEndUser = value; OnSelectedValueChanged(nameof(SelectedFrontEndUser)); }
        }

        public ProjectIssueStatus SelectedStatus
        {
            get => selectedStatus;
            set { selectedStatus = value; OnSelectedValueChanged(nameof(SelectedStatus)); }
        }

        public ProjectIssueType SelectedType
        {
            get => selectedType;
            set { selectedType = value; OnSelectedValueChanged(nameof(SelectedType)); }
        }

        public ProjectIssuePriority SelectedPriority
        {
            get => selectedPriority;
            set { selectedPriority = value; OnSelectedValueChanged(nameof(SelectedPriority)); }
        }

        public ProjectPhase SelectedProjectPhase
        {
            get => selectedProjectPhase;
            set { selectedProjectPhase = value; OnSelectedValueChanged(nameof(SelectedProjectPhase)); }
        }

        public ProjectZone SelectedProjectZone
        {
            get => selectedProjectZone;
            set { selectedProjectZone = value; OnSelectedValueChanged(nameof(SelectedProjectZone)); }
        }

        public DateTime? SelectedDueDate
        {
            get => selectedDueDate;
            set { selectedDueDate = value; OnSelectedValueChanged(nameof(SelectedDueDate)); }
        }

        public string Group
        {
            get => group;
            set { group = value; OnSelectedValueChanged(nameof(Group)); }
        }

        public bool GroupRequired
        {
            get => groupRequired;
            // Revalidates because the group rule in HasEmptyMandatoryValue depends on this flag.
            set { groupRequired = value; OnSelectedValueChanged(nameof(GroupRequired)); }
        }

        public bool IsRestricted
        {
            get => isRestricted;
            // Notifies only; visibility is never mandatory, so it doesn't revalidate.
            set { isRestricted = value; OnPropertyChanged(nameof(IsRestricted)); }
        }

        /// <summary>
        /// The visibility to give the issues; none leaves it unchanged in multi-edition.
        /// </summary>
        public VisibilityOption SelectedVisibility
        {
            get => selectedVisibility;
            set { selectedVisibility = value; OnPropertyChanged(nameof(SelectedVisibility)); }
        }

        public ObservableCollection<ProjectIssueDiscipline> SelectedDisciplines { get; } = [];

        public ObservableCollection<ProjectTeam> SelectedTeams { get; } = [];

        public ObservableCollection<INotifiableEntity> SelectedNotifiableEntities { get; } = [];

        /// <summary>
        /// One view model per project custom attribute, in the project's order; its contents are
        /// built only by the constructor.
        /// </summary>
        public ObservableCollection<IssueProjectAttributeBaseViewModel> IssueProjectAttributes { get; } = [];

        /// <summary>
        /// Holds back validation while the values of an issue are set one by one, until <see cref="EndSetSelectedValues"/>.
        /// </summary>
        public void BeginSetSelectedValues() => isSettingSelectedValues = true;

        public void EndSetSelectedValues()
        {
            isSettingSelectedValues = false;
            // The flag is cleared first, because ValidateIsEmpty skips its work while the flag is
            // set.
            ValidateIsEmpty();
        }

        /// <summary>
        /// A user id with no match sets null, which counts as empty when the assignee is mandatory.
        /// </summary>
        public void SetSelectedUser(int? userId) => SelectedFrontEndUser = projectUsers?.FirstOrDefault(u => u.Id == userId);

        /// <summary>
        /// Same lookup pattern for each project list below: an id with no match, or a missing list,
        /// gives null.
        /// </summary>
        public void SetSelectedStatus(int? id) => SelectedStatus = ProjectDetail?.Statuses?.FirstOrDefault(s => s.Id == id);

        public void SetSelectedType(int? id) => SelectedType = ProjectDetail?.Types?.FirstOrDefault(t => t.Id == id);

        public void SetSelectedPriority(int? id) => SelectedPriority = ProjectDetail?.Priorities?.FirstOrDefault(p => p.Id == id);

        public void SetSelectedProjectPhase(int? id) => SelectedProjectPhase = ProjectDetail?.Phases?.FirstOrDefault(p => p.Id == id);

        public void SetSelectedProjectZone(int? id) => SelectedProjectZone = ProjectDetail?.Zones?.FirstOrDefault(z => z.Id == id);

        /// <summary>
        /// Sets the due date as the Web API gives it (UTC); it is shown and edited in local time.
        /// </summary>
        public void SetSelectedDueDate(DateTime? dueDate) => SelectedDueDate = dueDate?.ToLocalTime();

        public void SetSelectedVisibility(bool restricted) => SelectedVisibility = new VisibilityOption(restricted);

        public void SetDisciplines(IEnumerable<int> disciplineIds) =>
            Replace(SelectedDisciplines, ProjectDetail?.Disciplines?.Where(d => disciplineIds.Contains(d.Id)));

        public void SetSelectedTeams(IEnumerable<int> teamIds) =>
            Replace(SelectedTeams, ProjectDetail?.Teams?.Where(t => teamIds.Contains(t.Id)));

        public void SetSelectedNotifiableEntities(IEnumerable<int> userIds, IEnumerable<int> teamIds) =>
            Replace(SelectedNotifiableEntities,
                (projectUsers ?? []).Where(u => u.Id.HasValue && userIds.Contains(u.Id.Value)).Cast<INotifiableEntity>()
                    .Concat((ProjectDetail?.Teams ?? []).Where(t => teamIds.Contains(t.Id)).Select(t => new ProjectTeamModel(t))));

        public void SetSelectedProjectAttributes(IList<IssueProjectAttribute> attributes)
        {
            foreach (var attributeViewModel in IssueProjectAttributes)
            {
                // Matched by project attribute id; an attribute view model with no match, or whose
                // match has neither kind of value, keeps its current selection.
                var attribute = attributes.FirstOrDefault(a => a.Id == attributeViewModel.ProjectAttribute.Id);
                if (attribute?.IssueProjectAttributeValue != null || attribute?.FreeFormValue != null)
                {
                    attributeViewModel.SetSelectedProjectAttributeValue(attribute);
                }
            }
        }

        public void ClearAllSelectedValues()
        {
            // Validation is held back until EndSetSelectedValues, so it runs once instead of once
            // per cleared value.
            BeginSetSelectedValues();
            SelectedFrontEndUser = null;
            SelectedStatus = null;
            SelectedType = null;
            SelectedPriority = null;
            SelectedProjectPhase = null;
            SelectedProjectZone = null;
            SelectedDueDate = null;
            Group = null;
            IsRestricted = false;
            SelectedVisibility = null;
            SelectedDisciplines.Clear();
            SelectedTeams.Clear();
            SelectedNotifiableEntities.Clear();
            foreach (var attributeViewModel in IssueProjectAttributes)
            {
                attributeViewModel.ClearSelectedElement();
            }

            EndSetSelectedValues();
        }

        /// <summary>
        /// Flags the details invalid while an attribute the project makes mandatory is empty.
        /// </summary>
        public void ValidateIsEmpty()
        {
            // Inside a Begin/End batch this is skipped; EndSetSelectedValues reruns it.
            if (!isSettingSelectedValues)
            {
                // For example, in creation with status mandatory and SelectedStatus null, the
                // error becomes FieldIsRequired; in multi-edition it is always cleared.
                SetError(validationEnabled && HasEmptyMandatoryValue() ? Properties.Resources.FieldIsRequired : null);
            }
        }

        private ProjectDetail ProjectDetail => Project?.ProjectDetail;

        private bool HasEmptyMandatoryValue()
        {
            var settings = ProjectSettings;
            // The host supplies the group when the checkbox is both shown and checked.
            bool groupTakenFromHost = UseGroupAsCheckbox?.Show == true && UseGroupAsCheckbox.IsChecked;

            // Because && binds tighter than ||, this is three alternatives: an empty required
            // group, a mandatory system value left empty, or an empty mandatory custom attribute.
            // For example, with GroupRequired true, the checkbox hidden and Group set to "  ", the
            // result is true.
            return GroupRequired && !groupTakenFromHost && string.IsNullOrWhiteSpace(Group)
                || settings != null && (settings.IssueMandatoryAttributesAssignedTo && SelectedFrontEndUser == null
                                        || settings.IssueMandatoryAttributesStatus && SelectedStatus == null
                                        || settings.IssueMandatoryAttributesType && SelectedType == null
                                        || settings.IssueMandatoryAttributesPriority && SelectedPriority == null
                                        || settings.IssueMandatoryAttributesPhase && SelectedProjectPhase == null
                                        || settings.IssueMandatoryAttributesZone && SelectedProjectZone == null
                                        || settings.IssueMandatoryAttributesDueDate && SelectedDueDate == null
                                        || settings.IssueMandatoryAttributesLabel && SelectedDisciplines.Count == 0
                                        || settings.IssueMandatoryAttributesTeam && SelectedTeams.Count == 0
                                        || settings.IssueMandatoryAttributesNotify && SelectedNotifiableEntities.Count == 0)
                || IssueProjectAttributes.Any(a => a.AttributeRequired && !a.ContainsValue());
        }

        private void OnSelectedValueChanged(string property)
        {
            // Notifies before validating, so the new value is already stored when the rules read
            // it.
            OnPropertyChanged(property);
            ValidateIsEmpty();
        }

        private void Replace<T>(ObservableCollection<T> selection, IEnumerable<T> values)
        {
            // Fills the collection in place because it is get-only and may be bound; null values
            // leave it empty, and validation runs once after all the adds.
            selection.Clear();
            foreach (var value in values ?? [])
            {
                selection.Add(value);
            }

            ValidateIsEmpty();
        }

        /// <summary>
        /// A visibility the issues can be given.
        /// </summary>
        public sealed class VisibilityOption(bool isRestricted)
        {
            public bool IsRestricted { get; } = isRestricted;
        }
    }
}
