/*
 * Isolates, in the active view, the elements selected in an issue's current viewpoint. On execute
 * it rechecks the selection and the perspective state before queueing the work on the external
 * event handler. The queued step resolves the viewpoint selection to element IDs in the document
 * and passes them to ElementsIsolator. When none resolve, it shows a no-element message instead.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class IsolateElementsCommand : RevitApplicationCommand
{
	public IsolateElementsCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
		: base(uiApplication, mainWindowViewModel, externalEventHandler, "Isolate Elements")
	{
		base.Command = new RelayCommand<IssueViewModel>(IsolateElements, CanIsolateElements);
	}

	private static bool CanIsolateElements(IssueViewModel obj)
	{
		IssueViewpoint? viewpoint = obj?.CurrentViewpoint?.Viewpoint;
		return viewpoint != null && viewpoint.HasSelectedElements;
	}

	private void IsolateElements(IssueViewModel issueVm)
	{
		// Nothing is queued when the perspective check returns true or the current viewpoint has
		// no selected elements.
		if (!VerifyIfInPerspectiveView() && CanIsolateElements(issueVm))
		{
			ExternalEventHandler.EnqueueOperation(delegate(UIApplication uiApp)
			{
				InvokeIsolateElements(uiApp.ActiveUIDocument, issueVm);
			});
		}
	}

	private void InvokeIsolateElements(UIDocument uiDoc, IssueViewModel issueVm)
	{
		List<ElementId> selectedItemFromViewpointViewModel = ViewpointElementsFetcher.GetSelectedItemFromViewpointViewModel(issueVm.CurrentViewpoint, uiDoc.Document);
		// A viewpoint can list selected elements that resolve to none in this document, which
		// leads to the message branch.
		if (selectedItemFromViewpointViewModel.Count > 0)
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			ElementsIsolator elementsIsolator = new ElementsIsolator(ViewModel, issueVm, selectedItemFromViewpointViewModel);
			elementsIsolator.Isolate(uiDoc);
		}
		else
		{
			ApplicationCommand.ResolveService<IDialogService>().ShowModalMessage(ElementsIsolator.CreateNoElementFoundMessage());
		}
	}
}
