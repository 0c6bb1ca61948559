/*
 * Applies an issue's viewpoint camera to the active Tekla view and may then isolate its elements.
 * The panel's busy state begins in the constructor and ends in Dispose, so the handler belongs in
 * a using block around ExecuteViewInModel.
 */
using System;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Tekla.Structures.Model.UI;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Utils
{
	/// <summary>
	/// Shows an issue's viewpoint in the active Tekla view: its camera, then its elements isolated when the user's settings ask for it.
	/// The panel shows itself busy until the handler is disposed.
	/// </summary>
	internal class TeklaViewInModelOperationsHandler : IDisposable
	{
		private readonly IssueViewModel issueVm;

		private readonly JalsaBexViewModel jalsaBexViewModel;

		private readonly TeklaClient teklaClient;

		private readonly IDisposable executingCommand;

		public TeklaViewInModelOperationsHandler(IssueViewModel issueVm, JalsaBexViewModel jalsaBexViewModel, TeklaClient teklaClient)
		{
			this.issueVm = issueVm;
			this.jalsaBexViewModel = jalsaBexViewModel;
			this.teklaClient = teklaClient;
			// The busy state is taken before any check, so the panel shows busy even when
			// execution returns early.
			this.executingCommand = jalsaBexViewModel.BeginExecuteCommand();
		}

		public void ExecuteViewInModel()
		{
			// If the connection is lost, the method returns silently with no message.
			if (!this.teklaClient.IsConnected)
			{
				return;
			}
			View view = ViewHandler.GetActiveView();
			if (view == null)
			{
				MessageBox.Show("No view is currently active. Please open a view then try again.", "Telrevex Konekt", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			ViewHandler.SetViewCamera(TeklaCameraHelper.ToViewCamera(this.issueVm.CurrentViewpoint.Viewpoint.CameraInformation, view));
			// A missing user, settings or view-in-model entry skips isolation. Isolation also
			// needs the command to allow this issue.
			if (this.jalsaBexViewModel.CurrentUser?.UserAddinSettings?.ViewInModelSettings?.ElementsVisibility == ViewInModelElementsVisibilityType.IsolateElements && this.jalsaBexViewModel.IsolateElementsCommand.CanExecute(this.issueVm))
			{
				this.jalsaBexViewModel.IsolateElementsCommand.Execute(this.issueVm);
			}
		}

		public void Dispose()
		{
			this.executingCommand.Dispose();
		}
	}
}
