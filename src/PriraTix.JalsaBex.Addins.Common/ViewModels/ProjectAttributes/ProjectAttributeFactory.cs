using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes
{
    /// <summary>
    /// Makes the filter of each project attribute: a text box for a text attribute, a list of values for a predefined one.
    /// </summary>
    public static class ProjectAttributeFactory
    {
        /// <summary>
        /// Makes one view model per attribute, in input order.
        /// </summary>
        public static List<ProjectAttributeBaseViewModel> GenerateProjectAttributeFilterViewModels(IEnumerable<ProjectAttributeDetail> projectAttributes)
        {
            return projectAttributes.Select(CreateFilterViewModel).ToList();
        }

        private static ProjectAttributeBaseViewModel CreateFilterViewModel(ProjectAttributeDetail projectAttribute)
        {
            // Every type other than Predefined gets a text filter.
            ProjectAttributeBaseViewModel viewModel = projectAttribute.Type == ProjectAttributeType.Predefined
                                                          ? new PredefinedAttributeFilterViewModel()
                                                          : new TextAttributeFilterViewModel();
            // A null value list is replaced on the caller's own object, so both the filter and the
            // caller see a non-null list afterwards.
            projectAttribute.ProjectCustomAttributeValues ??= new List<ProjectAttributeValue>();
            viewModel.ProjectAttribute = projectAttribute;
            return viewModel;
        }
    }
}
