/*
 * Loads the saved element references of an issue viewpoint and resolves them to model items in the
 * active Navisworks document, or returns an empty list when there are none.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.Threading;
using System.Collections.Generic;
using System.Threading;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public static class ViewpointElementsFetcher
    {
        public static List<ModelItem> GetSelectedItemsFromViewpointViewModel(ViewpointViewModel viewpointViewModel, ProgressViewModel progressViewModel)
        {
            // Blocks the caller until the asynchronous load finishes. The load reports into the
            // given progress view model.
            TaskHelper.RunSync(() => viewpointViewModel.LoadSelectedElementsInfo(progressViewModel));
            var selectedElementsInfo = viewpointViewModel.SelectedElementsInfo;
            if (selectedElementsInfo is null)
            {
                return new List<ModelItem>();
            }

            progressViewModel.ReportProgress.ChangeCurrentStep(Resources.Progress_HideSavedElementsCommand_FindingElementsToHideStep);
            // The search reports to a handler that does nothing and gets no cancellation token, so
            // it runs to completion without progress updates.
            return NavisworksSearchEngine.FindModelItemsFromSavedCollection(Application.ActiveDocument, selectedElementsInfo.SelectedElements, new ProgressWithCancellation<Common.Models.ReportProgress>(rp => { }, CancellationToken.None));
        }
    }
}
