/*
 * Shows a modal window listing the active document's 3D views and builds a viewpoint from a Revit
 * view each time the window asks for issue information about it. Clicking only enqueues work on
 * the external event handler. The queued static method fills the view model, wires its events and
 * opens the window. A list shared across requests holds views that were not open at the start, so
 * they can be closed on later requests.
 */
#nullable enable

using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Unity;
using UI = Autodesk.Revit.UI;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class ViewsToIssuesApplicationCommand : RevitApplicationCommand
    {
        public ViewsToIssuesApplicationCommand(UI.UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) :
            base(uiApplication, mainWindowViewModel, externalEventHandler, Resources.ViewsToIssues)
        {
            // Enabled only while the provider reports that a viewpoint can be created; the
            // parameterless overload is what runs on click.
            Command = new RelayCommand(CreateIssuesFromExistingViews, _ => RevitModelInformationProvider.CanCreateViewpoint);
        }

        private static void CreateIssuesFromExistingViews(UI.UIApplication uiapp)
        {
            var viewsModel = ResolveService<ViewsToIssuesViewModel>();

            var views = Get3DViewsViewModels(uiapp.ActiveUIDocument);

            viewsModel.Views.AddRange(views);

            // Captured here so the event handler below can run its Revit work back on this thread.
            var dispatch = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            List<ViewViewModel> viewsToClose = [];
            viewsModel.IssueInformationRequested += (_, e) =>
            {
                dispatch.Invoke(() =>
                {
                    // Views are matched by the string form of the element id set in
                    // Get3DViewsViewModels; First throws if no entry matches.
                    var view = views.First(v => v.Id == e.ViewId);

                    var revitView = (View3D)view.ViewObject;

                    // Snapshot and camera data are left out; view state is added only when the
                    // event asks for it.
                    var request = new ModelViewInformationRequested(e.Progress).IncludeSnapshotAndCameraInformation(false).IncludeViewState(e.UpdateViewState);

                    e.ViewpointViewModel = RevitModelInformationProvider.BuildViewpointFromView(request, revitView);

                    var openViews = uiapp.ActiveUIDocument.GetOpenUIViews();

                    // Closes views queued by earlier requests, except the one now active, which
                    // stays listed for a later pass: after requests for A then B, neither open at
                    // the start, A closes on B's request unless A is active.
                    foreach (var viewToClose in viewsToClose.Where(v => (v.ViewObject as View3D)?.Id != uiapp.ActiveUIDocument.ActiveView.Id).ToList())
                    {
                        var uiView = viewToClose.ViewObject;

                        if (uiView is View3D revitViewToClose)
                        {
                            var openView = openViews.FirstOrDefault(x => x.ViewId == revitViewToClose.Id);
                            openView?.Close();
                        }

                        viewsToClose.Remove(viewToClose);
                    }

                    // The view just used is not closed now but is queued for the next request.
                    if (view.WasInitiallyOpen == false)
                    {
                        viewsToClose.Add(view);
                    }

                    e.Handled = true;
                });
            };

            // Any view model change makes WPF re-query CanExecute for commands.
            viewsModel.PropertyChanged += (_, _) => CommandManager.InvalidateRequerySuggested();

            var windowManager = IocContainer.Instance.Resolve<IWindowManager>();

            windowManager.ShowModalWindow<ViewsToIssuesWindow>(viewsModel);
        }

        private void CreateIssuesFromExistingViews()
        {
            // Defers the work so the static overload runs later with a UIApplication supplied by
            // the handler.
            ExternalEventHandler.EnqueueOperation(CreateIssuesFromExistingViews);
        }

        private static List<ViewViewModel> Get3DViewsViewModels(UI.UIDocument uiDocument)
        {
            List<ViewViewModel> views = [];

            var views3d = RevitHelpers.Get3DViews(uiDocument.Document);

            var activeViews = uiDocument.GetOpenUIViews();

            foreach (var view in views3d)
            {
                var viewViewModel = new ViewViewModel
                {
                    Id = view.Id.Value.ToString(),
                    Name = view.Name,
                    Group = Resources.ViewsToIssues_GroupLabel_3DViews,
                    ViewObject = view,
                    WasInitiallyOpen = activeViews.Any(x => x.ViewId == view.Id)
                };

                views.Add(viewViewModel);
            }

            return views;
        }
    }
}
