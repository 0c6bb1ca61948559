/*
 * Command that takes an issue's current viewpoint back into the Tekla model. It is enabled only
 * when Tekla is connected, a project is selected, and the viewpoint has a non-empty camera
 * position and direction. Execution hands the work to a TeklaViewInModelOperationsHandler, which
 * is disposed once ExecuteViewInModel returns or throws.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Utils;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class ViewInModelCommand : TeklaApplicationCommand
	{
		public ViewInModelCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel) : base(teklaClient, jalsaBexViewModel)
		{
			base.Command = new RelayCommand<IssueViewModel>(new System.Action<IssueViewModel>(this.ExecuteCommand), new System.Predicate<IssueViewModel>(this.CanExecuteCommand));
		}

		private bool CanExecuteCommand(IssueViewModel obj)
		{
			// The conditional chain yields null when either the issue or its current viewpoint is
			// null, and the next line treats null as not executable.
			PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueViewpoint issueViewpoint = (obj != null) ? obj.CurrentViewpoint?.Viewpoint : null;
			return this.TeklaClient.IsConnected && base.HasProjectSelected() && issueViewpoint != null && !issueViewpoint.CameraInformation.Position.IsEmpty && !issueViewpoint.CameraInformation.Direction.IsEmpty;
		}

		private void ExecuteCommand(IssueViewModel issueVm)
		{
			using (TeklaViewInModelOperationsHandler teklaViewInModelOperationsHandler = new TeklaViewInModelOperationsHandler(issueVm, this.ViewModel, this.TeklaClient))
			{
				teklaViewInModelOperationsHandler.ExecuteViewInModel();
			}
		}
	}
}
