/*
 * Filters issues by a set of predefined values of one project attribute. Selections are restored
 * from a saved filter template by matching value ids against the attribute's current values. They
 * are turned back into a filter only when at least one value is chosen.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes
{
    public class PredefinedAttributeFilterViewModel : ProjectAttributeBaseViewModel
    {
        private ObservableCollection<ProjectAttributeValue> selectedAttributeValues;

        public ObservableCollection<ProjectAttributeValue> SelectedAttributeValues
        {
            get => selectedAttributeValues;
            set
            {
                selectedAttributeValues = value; OnPropertyChanged(nameof(SelectedAttributeValues));
            }
        }

        public PredefinedAttributeFilterViewModel()
        {
            SelectedAttributeValues = new ObservableCollection<ProjectAttributeValue>();
        }

        public override void ClearSelectedElement()
        {
            // A new collection is assigned instead of clearing the old one, so the setter raises a
            // change notification for SelectedAttributeValues.
            SelectedAttributeValues = new ObservableCollection<ProjectAttributeValue>();
        }

        public override void SetSelectedFiltersFromTemplate(
            IssueFilterTemplateProjectAttributeValue filterTemplateAttributeValues)
        {
            SelectedAttributeValues = new ObservableCollection<ProjectAttributeValue>();
            foreach (var filter in filterTemplateAttributeValues.IssueFilterTemplateProjectAttributePredefinedValues)
            {
                // ListOfAttributeValues builds a new collection on every read, so the list is
                // copied once per template entry. Template values no longer in the list are
                // skipped, and a null template entry matches nothing.
                var attribute = ListOfAttributeValues.FirstOrDefault(att => att.Id == filter?.ProjectAttributeValue.Id);
                if (attribute != null)
                {
                    SelectedAttributeValues.Add(attribute);
                }
            }

        }

        public override ProjectAttributeFilter ToExternalProjectAttribute()
        {
            if (SelectedAttributeValues.Any())
            {
                return new ProjectAttributeFilter()
                {
                    Id = ProjectAttribute.Id,
                    Type = ProjectAttribute.Type,
                    Name = ProjectAttribute.Name,
                    ProjectAttributeValueFilter = new ProjectAttributeValueFilter()
                    {
                        PredefinedValue = SelectedAttributeValues.Select(x => x.Id).ToList()
                    },
                };
            }
            // No selection yields null, so no filter object is produced for this attribute.
            return null;
        }
    }
}
