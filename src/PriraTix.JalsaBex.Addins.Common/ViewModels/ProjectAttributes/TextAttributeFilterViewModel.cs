/*
 * Filters issues by a free-text value of one project attribute. The value is restored from a
 * filter template's free-form value and emitted as a text filter only when it holds non-whitespace
 * text.
 */
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes
{
    public class TextAttributeFilterViewModel : ProjectAttributeBaseViewModel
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
            // Clears to an empty string instead of null, and either way ToExternalProjectAttribute
            // then returns null.
            SelectedAttributeValue = string.Empty;
        }

        public override void SetSelectedFiltersFromTemplate(
            IssueFilterTemplateProjectAttributeValue filterTemplateAttributeValues)
        {
            // The template must carry a free-form value object, and its Value is copied as is.
            SelectedAttributeValue = filterTemplateAttributeValues.IssueFilterTemplateProjectAttributeFreeFormValue.Value;

        }

        public override ProjectAttributeFilter ToExternalProjectAttribute()
        {
            // Whitespace-only text produces no filter, but non-blank text is sent untrimmed.
            if (!string.IsNullOrWhiteSpace(SelectedAttributeValue))
            {
                return new ProjectAttributeFilter()
                {
                    Id = ProjectAttribute.Id,
                    Type = ProjectAttribute.Type,
                    Name = ProjectAttribute.Name,
                    ProjectAttributeValueFilter = new ProjectAttributeValueFilter()
                    {
                        TextValue = SelectedAttributeValue
                    },
                };
            }

            return null;
        }
    }
}
