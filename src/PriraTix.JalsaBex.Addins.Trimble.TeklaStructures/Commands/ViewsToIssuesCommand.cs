/*
 * Opens a dialog listing the model's permanent Tekla views so the user can turn several of them
 * into issues. The views are gathered once up front and added to the dialog's view model. Whenever
 * that view model raises a request for issue information, the handler finds the matching Tekla
 * view by id. It then builds a viewpoint for that view and reports progress through the event's
 * progress object. The dialog is owned by the application's main window and shown modally.
 */
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Tekla.Structures;
using Unity;
using Unity.Resolution;
using TeklaView = Tekla.Structures.Model.UI.View;
using ViewHandler = Tekla.Structures.Model.UI.ViewHandler;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class ViewsToIssuesCommand : TeklaApplicationCommand
	{
		public ViewsToIssuesCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel) : base(teklaClient, jalsaBexViewModel, "Views to Issues")
		{
			base.Command = new RelayCommand(new System.Action(this.ExecuteCommand), (object x) => this.TeklaModelInformationProvider.CanCreateViewpoint);
		}

		private void ExecuteCommand()
		{
			ViewsToIssuesViewModel viewsToIssuesViewModel = IocContainer.Instance.Resolve<ViewsToIssuesViewModel>(new ResolverOverride[0]);
			List<ViewViewModel> views = this.Get3DViewsViewModels();
			viewsToIssuesViewModel.Views.AddRange(views);
			viewsToIssuesViewModel.IssueInformationRequested += delegate(object s, ViewpointUpdateRequestedEventArgs e)
			{
				// The ids were created from Identifier.ID.ToString() in Get3DViewsViewModels.
				// First throws InvalidOperationException if no listed view has the requested id.
				TeklaView teklaView = (TeklaView)views.First((ViewViewModel x) => x.Id == e.ViewId).ViewObject;
				ModelViewInformationRequested information = new ModelViewInformationRequested(e.Progress).IncludeSnapshotAndCameraInformation(false);
				e.ViewpointViewModel = base.TeklaModelInformationProvider.BuildViewpointFromView(information, teklaView, true);
				e.Handled = true;
			};
			ViewsToIssuesWindow viewsToIssuesWindow = new ViewsToIssuesWindow(viewsToIssuesViewModel);
			WindowInteropHelper windowInteropHelper = new WindowInteropHelper(viewsToIssuesWindow);
			// Setting the owner ties the dialog to the main window's handle, not to a window of
			// its own.
			windowInteropHelper.Owner = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
			viewsToIssuesViewModel.PropertyChanged += delegate(object sender, global::System.ComponentModel.PropertyChangedEventArgs args)
			{
				// Any property change makes WPF re-query CanExecute on its commands, so controls
				// bound to them refresh their enabled state.
				CommandManager.InvalidateRequerySuggested();
			};
			viewsToIssuesWindow.ShowDialog();
		}

		private List<ViewViewModel> Get3DViewsViewModels()
		{
			List<ViewViewModel> list = new List<ViewViewModel>();
			// These are the identifiers of the permanent views. The loop below keeps only those
			// views from the full list whose identifier appears here.
			List<Identifier> list2 = ViewHandler.GetPermanentViews().ToList(false).Select((TeklaView x) => x.Identifier).ToList<Identifier>();
			foreach (TeklaView view in ViewHandler.GetAllViews().ToList(false))
			{
				if (list2.Contains(view.Identifier))
				{
					view.Select();
					string text = view.IsVisible() ? " Visible views" : "Hidden views";
					ViewViewModel item = new ViewViewModel
					{
						Id = view.Identifier.ID.ToString(),
						Name = view.Name,
						Group = text,
						ViewObject = view
					};
					list.Add(item);
				}
			}
			return list;
		}
	}
}
