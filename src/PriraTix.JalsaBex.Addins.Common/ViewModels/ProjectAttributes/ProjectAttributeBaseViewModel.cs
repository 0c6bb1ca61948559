/*
 * Base for per-attribute filter view models. It holds the attribute definition and exposes its
 * values as a bindable collection, while subclasses supply clearing, restoring from a filter
 * template and conversion to a filter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes
{
    public abstract class ProjectAttributeBaseViewModel : ViewModel

    {
        public ProjectAttributeDetail ProjectAttribute { get; set; }

        public ObservableCollection<ProjectAttributeValue> ListOfAttributeValues
        {
            // Returns a fresh copy on each read, so adding to the returned collection does not
            // change the attribute. Assign the property to replace the values.
            get => new ObservableCollection<ProjectAttributeValue>(ProjectAttribute.ProjectCustomAttributeValues);

            set
            {
                ProjectAttribute.ProjectCustomAttributeValues = value.ToList();
                OnPropertyChanged(nameof(ListOfAttributeValues));
            }
        }

        protected ProjectAttributeBaseViewModel()
        {
            ProjectAttribute = new ProjectAttributeDetail
            {
                ProjectCustomAttributeValues = [],
            };
        }

        public abstract void ClearSelectedElement();

        public abstract void SetSelectedFiltersFromTemplate(
            IssueFilterTemplateProjectAttributeValue filterTemplateAttributeValues);

        public abstract ProjectAttributeFilter ToExternalProjectAttribute();

    }
}
