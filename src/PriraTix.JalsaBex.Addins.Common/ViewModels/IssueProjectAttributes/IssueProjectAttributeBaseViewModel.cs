/*
 * Holds the edit state of one project attribute on an issue and converts it to three outgoing
 * shapes: an external service object, an API attribute input and a custom attribute input. The
 * abstract base carries the attribute definition and the mandatory flag. One subclass keeps a
 * single chosen predefined value and the other keeps free text. ProjectAttribute must be set
 * before values are read or converted, because every conversion and the predefined lookup
 * dereference it.
 */
using System.Collections.ObjectModel;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System.Linq;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using IssueProjectAttribute = PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueProjectAttribute;
using IssueProjectAttributeValue = PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueProjectAttributeValue;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.IssueProjectAttributes
{
    public abstract class IssueProjectAttributeBaseViewModel : ViewModel
    {
        /// <summary>
        /// A mandatory attribute counts as required only while validation is on, so turning
        /// EnableValidation off makes every attribute optional without changing isMandatory.
        /// </summary>
        public bool AttributeRequired => isMandatory && EnableValidation;
        public readonly bool isMandatory;
        public ProjectAttributeDetailModel ProjectAttribute { get; set; }
        /// <summary>
        /// Reads through ProjectAttribute, so reading it throws until ProjectAttribute is assigned.
        /// </summary>
        public ObservableCollection<ProjectAttributeValueModel> ListOfAttributeValues => ProjectAttribute.ProjectCustomAttributeValues;
        public bool EnableValidation { get; set; } = true;

        public abstract bool ContainsValue();

        public abstract void ClearSelectedElement();

        public abstract void SetSelectedProjectAttributeValue(IssueProjectAttribute issueProjectAttribute);

        public abstract IssueProjectAttribute ToExternalIssueProjectAttribute();

        public abstract IssueProjectAttributeInput ToApiIssueProjectAttribute();

        public abstract IssueCustomAttributeInput ToApIssueCustomAttributeInput();

        protected IssueProjectAttributeBaseViewModel(bool isMandatory)
        {
            this.isMandatory = isMandatory;
        }
    }

    /// <summary>
    /// Keeps one selected value out of the attribute's predefined list. When nothing is selected,
    /// the three conversions send value id 0, an empty id list and the string "0" respectively.
    /// </summary>
    public class PredefinedAttributeCreateEditViewModel : IssueProjectAttributeBaseViewModel
    {
        public bool EnabledClearSelectionButton { get; set; }
        public string EmptyText { get; set; } = Properties.Resources.NotSet;

        private ProjectAttributeValueModel selectedAttributeValue;

        public ProjectAttributeValueModel SelectedAttributeValue
        {
            get => selectedAttributeValue;
            set
            {
                selectedAttributeValue = value; OnPropertyChanged(nameof(SelectedAttributeValue));
            }
        }

        public override bool ContainsValue()
        {
            return SelectedAttributeValue != null;
        }

        public override void ClearSelectedElement()
        {
            SelectedAttributeValue = null;
        }

        public override void SetSelectedProjectAttributeValue(IssueProjectAttribute issueProjectAttribute)
        {
            // Matches by id against the predefined list, and an id not in the list leaves the
            // selection null, so a value that is no longer offered is dropped. The incoming
            // attribute and its IssueProjectAttributeValue must not be null.
            SelectedAttributeValue = ListOfAttributeValues.FirstOrDefault(x => x.Id == issueProjectAttribute.IssueProjectAttributeValue.Value);
        }

        public override IssueProjectAttribute ToExternalIssueProjectAttribute()
        {
            return new IssueProjectAttribute()
            {
                Id = ProjectAttribute.Id,
                Name = ProjectAttribute.Name,
                IsMandatory = isMandatory,
                IssueProjectAttributeValue = new IssueProjectAttributeValue()
                {
                    Value = SelectedAttributeValue?.Id ?? 0,
                }
            };
        }

        public override IssueProjectAttributeInput ToApiIssueProjectAttribute()
        {
            return new IssueProjectAttributeInput
            {
                ProjectAttributeId = ProjectAttribute.Id,
                ProjectAttributeValueIds = SelectedAttributeValue == null ? [] : [SelectedAttributeValue.Id],
            };
        }

        public override IssueCustomAttributeInput ToApIssueCustomAttributeInput()
        {
            return new IssueCustomAttributeInput
            {
                Id = ProjectAttribute.Id,
                Type = ProjectAttribute.Type,
                Value = SelectedAttributeValue?.Id.ToString() ?? "0"
            };

        }

        public PredefinedAttributeCreateEditViewModel(bool isMandatory) : base(isMandatory)
        {
        }
    }

    /// <summary>
    /// Keeps a free-form text value. ContainsValue treats whitespace-only text as empty, while the
    /// conversions pass the text on unchanged, including null or whitespace.
    /// </summary>
    public class TextAttributeCreateEditViewModel : IssueProjectAttributeBaseViewModel
    {
        private string selectedAttributeValue;

        public string SelectedAttributeValue
        {
            get => selectedAttributeValue;
            set
            {
                selectedAttributeValue = value; OnPropertyChanged(nameof(SelectedAttributeValue));
            }
        }

        public override void ClearSelectedElement()
        {
            SelectedAttributeValue = null;
        }

        public override void SetSelectedProjectAttributeValue(IssueProjectAttribute issueProjectAttribute)
        {
            // Only FreeFormValue is taken, and any predefined value on the incoming attribute is
            // ignored.
            SelectedAttributeValue = issueProjectAttribute.FreeFormValue;
        }

        public override IssueProjectAttribute ToExternalIssueProjectAttribute()
        {
            return new IssueProjectAttribute()
            {
                Id = ProjectAttribute.Id,
                Name = ProjectAttribute.Name,
                FreeFormValue = SelectedAttributeValue,
                IsMandatory = isMandatory,
            };
        }

        public override bool ContainsValue()
        {
            return !string.IsNullOrWhiteSpace(SelectedAttributeValue);
        }

        public override IssueProjectAttributeInput ToApiIssueProjectAttribute()
        {
            return new IssueProjectAttributeInput()
            {
                ProjectAttributeId = ProjectAttribute.Id,
                Value = SelectedAttributeValue
            };
        }

        public override IssueCustomAttributeInput ToApIssueCustomAttributeInput()
        {
            return new IssueCustomAttributeInput()
            {
                Id = ProjectAttribute.Id,
                Type = ProjectAttribute.Type,
                Value = SelectedAttributeValue
            };
        }

        public TextAttributeCreateEditViewModel(bool isMandatory) : base(isMandatory)
        {
        }
    }
}
