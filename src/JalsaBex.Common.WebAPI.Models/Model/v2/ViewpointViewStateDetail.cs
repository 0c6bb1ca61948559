/*
 * A full view state: the summary's clipping data and flags, plus lists of hidden elements, hidden
 * models and selected elements.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointViewStateDetail : ViewpointViewStateSummary
    {
        public List<Element> HiddenElements { get; set; }

        public List<ModelElement> HiddenModels { get; set; }

        public List<Element> SelectedElements { get; set; }
    }
}
