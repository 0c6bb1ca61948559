/*
 * Deletes the clash spheres of one issue and clears that issue's shown state. A perspective active
 * view gets a message box; otherwise the work is queued on the external event handler. The queued
 * step collects the unique IDs of the issue's clashes and finds the matching sphere instances in
 * the CreatedClashSpheres registry. It deletes them in one transaction, refreshes the view, and
 * then unregisters every ID.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class HideClashSphereApplicationCommand : RevitApplicationCommand
{
	public HideClashSphereApplicationCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
		: base(uiApplication, mainWindowViewModel, externalEventHandler)
	{
		base.Command = new RelayCommand<IssueViewModel>(InvokeHideClashSphere, CanHideClashSphere);
	}

	private static bool CanHideClashSphere(IssueViewModel issueVm)
	{
		return issueVm?.HasClash ?? false;
	}

	private void InvokeHideClashSphere(IssueViewModel issueVm)
	{
		if (RevitHelpers.IsPerspectiveView(base.UiApplication.ActiveUIDocument.ActiveView))
		{
			System.Windows.MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
		}
		else
		{
			ExternalEventHandler.EnqueueOperation(delegate(UIApplication uiApp)
			{
				HideClashSphere(uiApp, issueVm);
			});
		}
	}

	private void HideClashSphere(UIApplication uiApp, IssueViewModel issueVm)
	{
		List<Clash> allAvailableClashes = issueVm.GetAllAvailableClashes();
		List<string> uniqueIds = allAvailableClashes?.Select((Clash s) => s.UniqueId).ToList();
		// With no clashes, nothing is deleted and IsClashShown stays unchanged.
		if (uniqueIds == null || uniqueIds.Count == 0)
		{
			return;
		}
		List<FamilyInstance> list = CreatedClashSpheres.Instance.FindAll(uniqueIds).ToList();
		// When no spheres are registered for these IDs, the transaction and refresh are skipped,
		// but the issue is still marked hidden and its IDs are unregistered.
		if (list.Count > 0)
		{
			using (Transaction transaction = new Transaction(uiApp.ActiveUIDocument.Document))
			{
				// An InvalidObjectException is swallowed, and the uncommitted transaction is
				// rolled back when it is disposed. Flow still reaches the refresh and the
				// unregistration below.
				try
				{
					transaction.Start("Hide clash sphere");
					base.UiApplication.ActiveUIDocument.Document.Delete(list.Select((FamilyInstance i) => ((Element)i).Id).ToList());
					transaction.Commit();
				}
				catch (InvalidObjectException)
				{
				}
			}
			RevitHelpers.ActivateAndRefreshView(uiApp.ActiveUIDocument);
		}
		issueVm.IsClashShown = false;
		foreach (string item in uniqueIds)
		{
			CreatedClashSpheres.Instance.UnregisterClashSphere(item);
		}
	}
}
