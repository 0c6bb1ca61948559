/*
 * Turns a view of the model open in Tekla Structures into a viewpoint view model. It fills in the
 * view and model names and, when asked, the camera, both on the view model and in the pending
 * update data from BeginEdit. New viewpoints and updates share one path; they differ only in
 * whether a fresh view model is passed in. The work is synchronous, and the async entry point
 * returns an already completed task.
 */
using System.Threading.Tasks;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Utils;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Tekla.Structures.Model.UI;
using TeklaView = Tekla.Structures.Model.UI.View;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services
{
	/// <summary>
	/// Builds viewpoints from the views of the model open in Tekla Structures: the view and model names, and the view's camera.
	/// </summary>
	internal class TeklaModelInformationProvider : IModelInformationProvider
	{
		private readonly TeklaClient teklaClient;

		private readonly ICurrentProjectAndHubContextProvider projectAndHubContextProvider;

		private readonly IPermissionService permissionService;

		public TeklaModelInformationProvider(TeklaClient teklaClient, ICurrentProjectAndHubContextProvider projectAndHubContextProvider, IPermissionService permissionService)
		{
			this.teklaClient = teklaClient;
			this.projectAndHubContextProvider = projectAndHubContextProvider;
			this.permissionService = permissionService;
		}

		public bool CanCreateViewpoint
		{
			get
			{
				// The checks run left to right, so the project and the permission are queried only
				// while the connection is up.
				return this.teklaClient.IsConnected && this.projectAndHubContextProvider.HasSelectedProject && this.permissionService.CanEditIssue();
			}
		}

		public bool CanCreateViewpointFromActiveView
		{
			get
			{
				// The rule is the same as for any viewpoint; the active view adds no condition.
				return this.CanCreateViewpoint;
			}
		}

		/// <summary>
		/// True while Tekla Structures still has a model open; otherwise tells the user so.
		/// </summary>
		public bool CheckTeklaIsStillConnected()
		{
			if (this.teklaClient.IsConnected)
			{
				return true;
			}
			// The message box blocks until it is closed, and then false is returned.
			ShowConnectionLost();
			return false;
		}

		private static void ShowConnectionLost()
		{
			MessageBox.Show("The connection to Tekla Structures was lost. Please open a model in Tekla Structures then try again.", "Telrevex Konekt", MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		public Task<ViewpointViewModel> BuildViewpointFromActiveViewAsync(ModelViewInformationRequested infoRequested)
		{
			// This runs on the caller's thread and wraps the result; nothing is awaited.
			return Task.FromResult(this.BuildViewpointFromActiveView(infoRequested));
		}

		public ViewpointViewModel BuildViewpointFromActiveView(ModelViewInformationRequested infoRequested)
		{
			return this.BuildViewpointFromView(infoRequested, ViewHandler.GetActiveView(), false);
		}

		public ViewpointViewModel UpdateViewpointFromActiveView(ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm)
		{
			return this.UpdateViewpointFromView(infoToUpdate, viewpointVm, ViewHandler.GetActiveView());
		}

		/// <summary>
		/// Builds a viewpoint from the view; with <paramref name="activateView"/> the view is shown and made the active one first.
		/// </summary>
		public ViewpointViewModel BuildViewpointFromView(ModelViewInformationRequested infoRequested, TeklaView view, bool activateView)
		{
			if (activateView)
			{
				// The view is shown first so the camera query below finds it shown. For a view
				// that is not shown, the camera comes back null.
				ViewHandler.ShowView(view);
			}
			return this.UpdateViewpointFromView(infoRequested, new ViewpointViewModel(), view);
		}

		private ViewpointViewModel UpdateViewpointFromView(ModelViewInformationRequested infoRequested, ViewpointViewModel viewpointVm, TeklaView view)
		{
			// The model name is read on every call, so an update picks up a renamed model. A null
			// view leaves the view name null.
			string modelName = this.teklaClient.Model.GetInfo().ModelName;
			viewpointVm.ViewName = view?.Name;
			viewpointVm.ModelName = modelName;
			// The names are set on the view model before BeginEdit and then copied into the
			// returned pending data, so both hold the same values.
			ViewpointPendingUpdateData updatedData = viewpointVm.BeginEdit();
			updatedData.ViewName = viewpointVm.ViewName;
			updatedData.ModelName = viewpointVm.ModelName;
			// Without a camera request or a view, the viewpoint's existing camera information is
			// left untouched.
			if (infoRequested.CameraInformationRequested && view != null)
			{
				viewpointVm.Viewpoint.CameraInformation = this.GetCameraInformation(view);
				updatedData.OrthogonalCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiOrthogonalCamera();
				updatedData.PerspectiveCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiPerspectiveCamera();
			}
			return viewpointVm;
		}

		/// <summary>
		/// The camera of the view, or null when the view is not shown.
		/// </summary>
		internal CameraInformation GetCameraInformation(TeklaView view)
		{
			// Only the view is set here; GetViewCamera fills in the rest and reports whether it
			// could.
			ViewCamera camera = new ViewCamera { View = view };
			return ViewHandler.GetViewCamera(camera) ? TeklaCameraHelper.ToCameraInformation(camera) : null;
		}
	}
}
