/*
 * Adds a command that turns the active Tekla view into a new issue. It is enabled only while the
 * model information provider reports that a viewpoint can be built from the active view. On
 * execution it checks the Tekla connection and requires at least one visible view. It then builds
 * a viewpoint with snapshot and camera data, adds it to a newly resolved issue view model, and
 * shows that model in an issue information window.
 */
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using System.Windows;
using Tekla.Structures.Model.UI;
using Unity;
using Unity.Resolution;
using ViewHandler = Tekla.Structures.Model.UI.ViewHandler;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class ActualViewToIssueCommand : TeklaApplicationCommand
	{
		private readonly AddinReferenceBase addinReference;

        private readonly IJalsaBexApiClient apiClient;

        private readonly IApiContextFactory apiContextFactory;

        public ActualViewToIssueCommand(TeklaClient teklaClient, AddinReferenceBase addinReference, IJalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, JalsaBexViewModel jalsaBexViewModel) : base(teklaClient, jalsaBexViewModel, Resources.IssueFromActiveViewText)
		{
			this.addinReference = addinReference;
			this.apiClient = apiClient;
			this.apiContextFactory = apiContextFactory;
			base.Command = new RelayCommand(new System.Action(this.ExecuteCommand), (object x) => this.TeklaModelInformationProvider.CanCreateViewpointFromActiveView);
		}

		private void ExecuteCommand()
		{
			// No message is shown here when the connection check fails; the method just returns.
			if (!base.TeklaModelInformationProvider.CheckTeklaIsStillConnected())
			{
				return;
			}
			int num = ViewHandler.GetVisibleViews().Count;
			if (num == 0)
			{
				MessageBox.Show("No view is currently active. Please open a view then try again.", "Telrevex Konekt", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			IssueFromActualViewViewModel issueFromActualViewViewModel = ResolveService<IssueFromActualViewViewModel>();
			// Passing true asks for snapshot and camera information, whereas the views-to-issues
			// command passes false for each view it converts.
			ViewpointViewModel item = this.TeklaModelInformationProvider.BuildViewpointFromActiveView(new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(true));
			issueFromActualViewViewModel.IssueHeaderViewModel.Viewpoints.Add(item);
			IocContainer.Instance.Resolve<IWindowManager>(new ResolverOverride[0]).ShowModalWindow<IssueInformationWindow>(issueFromActualViewViewModel);
		}
	}
}
