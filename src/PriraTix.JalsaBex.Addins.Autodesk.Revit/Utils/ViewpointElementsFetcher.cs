using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

public static class ViewpointElementsFetcher
{
    /// <summary>
    /// The ids of the document's elements that the viewpoint saved as selected (the members of selected groups included).
    /// </summary>
    public static List<ElementId> GetSelectedItemFromViewpointViewModel(ViewpointViewModel viewpointViewModel, Document document)
    {
        // With no viewpoint there is no selection, so an empty list is returned.
        if (viewpointViewModel is null)
        {
            return new List<ElementId>();
        }

        // Loaded off the Revit thread: its continuations must not wait for the thread that waits for them.
        Task.Run(() => viewpointViewModel.LoadSelectedElementsInfo()).Wait();

        // The info or its element list may be missing. Either case gives an empty result rather
        // than an exception.
        var itemsCollections = viewpointViewModel.SelectedElementsInfo?.SelectedElements?.Cast<IDocumentItemsCollection>().ToList();
        return itemsCollections is null
            ? new List<ElementId>()
            : RevitHelpers.FindElementsFromItemsCollections(document, itemsCollections, true).Select(e => e.Id).ToList();
    }
}
