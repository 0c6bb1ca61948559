/*
 * Provides the command that lists the active document's saved viewpoints in a dialog and turns the
 * ones the user picks into issues. Viewpoints are read through the .NET API and tagged with a
 * group path built from their folders. A parallel pass over the COM saved views computes, under
 * the same path keys, whether a view applies neither hide nor material overrides, and that flag
 * becomes the view's warning. When the dialog asks for a view's details, the handler activates
 * that viewpoint and builds the issue's viewpoint data, with a description taken from the active
 * view's redlines.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Dto.RedLines;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Helper;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class ViewsToIssueApplicationCommand : NavisworksApplicationCommand
    {
        public ViewsToIssueApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager) : base(viewModel, operationQueueManager, Properties.Resources.ViewToIssuesButtonTitle)
        {
            // The button is enabled only while the model provider reports that a viewpoint can be
            // created.
            Command = new RelayCommand(CreateIssueFromExistingViews, x => NavisworksModelInformationProvider.CanCreateViewpoint);
        }

        private void CreateIssueFromExistingViews()
        {
            // The method re-enters itself through the queue when not on the UI dispatcher thread,
            // so the rest always runs on that thread.
            if (!UiDispatcher.CheckAccess())
            {
                OperationQueueManager.EnqueueOperation(CreateIssueFromExistingViews);
                return;
            }

            var document = Application.ActiveDocument;
            document.CurrentSelection.Clear();

            var viewsToIssuesViewModel = IocContainer.Instance.Resolve<ViewsToIssuesViewModel>();
            // This list is captured by the handler below, which looks views up in it by Id.
            var views = GetSavedViewpoints();
            views.ForEach(v => viewsToIssuesViewModel.Views.Add(v));

            viewsToIssuesViewModel.IssueInformationRequested += (s, e) =>
            {
                // Ids are fresh GUIDs made for this listing, so the lookup only matches views from
                // this dialog; First throws if no view has the requested Id.
                var savedViewpoint = (SavedViewpoint)views.First(v => v.Id == e.ViewId).ViewObject;
                e.Progress.Report(new ReportProgress { CurrentStep = Properties.Resources.Progress_ViewsToIssues_ActivatingViewpointStep });
                // Activating first matters because the redlines are read from document.ActiveView
                // afterwards.
                document.SavedViewpoints.CurrentSavedViewpoint = savedViewpoint;

                var modelInformationRequest = new ModelViewInformationRequested(e.Progress)
                    .IncludeSnapshotAndCameraInformation(false)
                    .IncludeViewState(e.UpdateViewState)
                    .IncludeViewComments(viewsToIssuesViewModel.IncludeSavedViewpointComments);
                e.ViewpointViewModel = NavisworksModelInformationProvider.BuildViewpointFromView(modelInformationRequest, savedViewpoint, GetIssueDescriptionFromRedLines(document.ActiveView));
                e.Handled = true;
            };

            var window = new ViewsToIssuesWindow(viewsToIssuesViewModel);
            // Any view-model property change makes WPF re-query CanExecute for all commands.
            viewsToIssuesViewModel.PropertyChanged += (sender, args) => CommandManager.InvalidateRequerySuggested();
            // Blocks until the dialog closes; issue requests are served by the handler above
            // during that time.
            window.ShowDialog();
        }

        private List<ViewViewModel> GetSavedViewpoints()
        {
            var document = Application.ActiveDocument;
            var savedViews = new List<ViewViewModel>();
            var savedViewsWarnings = GetSavedViewsWarnings();

            // Top-level viewpoints land in the unassigned group with order 0 and look up their
            // warning by bare name. Top-level folders are walked recursively, using their display
            // name as the group path.
            foreach (var item in document.SavedViewpoints.Value)
            {
                var group = item as GroupItem;
                if (group != null)
                {
                    savedViews.AddRange(GetSavedViewpoints(savedViewsWarnings, group.DisplayName, group));
                }
                else
                {
                    var viewpoint = item as SavedViewpoint;
                    // Saved items without a viewpoint part are left out of the list.
                    if (viewpoint != null && viewpoint.Viewpoint.InternalViewpoint.HasPart(global::Autodesk.Navisworks.Api.Interop.LcNvViewPointParts.LCNVVIEW_VIEWPOINT))
                    {
                        bool showWarning = false;
                        savedViewsWarnings.TryGetValue(viewpoint.DisplayName, out showWarning);
                        savedViews.Add(new ViewViewModel
                        {
                            Id = Guid.NewGuid().ToString(),
                            Group = Properties.Resources.ViewToIssuesUnassignedGroup,
                            GroupOrder = 0,
                            ShowWarning = showWarning,
                            Name = viewpoint.DisplayName,
                            ViewObject = viewpoint
                        });
                    }
                }
            }
            return savedViews;
        }

        private List<ViewViewModel> GetSavedViewpoints(Dictionary<string, bool> warnings, string groupName, GroupItem groupRoot, int groupOrder = 1)
        {
            var groupsViews = new List<ViewViewModel>();

            foreach (var savedItem in groupRoot.Children)
            {
                var group = savedItem as GroupItem;
                if (group != null)
                {
                    // Under a folder with an empty name, subfolders are placed beneath the
                    // unassigned group with order 0. Otherwise the path grows and the order
                    // reverts to its default of 1. Example: folder Level1 containing folder East
                    // gives the group path Level1\East.
                    if (string.IsNullOrEmpty(groupName))
                    {
                        groupsViews.AddRange(GetSavedViewpoints(warnings, Properties.Resources.ViewToIssuesUnassignedGroup + "\\" + savedItem.DisplayName, group, 0));
                    }
                    else
                    {
                        groupsViews.AddRange(GetSavedViewpoints(warnings, groupName + "\\" + savedItem.DisplayName, group));
                    }
                }
                else
                {
                    var viewpoint = savedItem as SavedViewpoint;
                    if (viewpoint != null && viewpoint.Viewpoint.InternalViewpoint.HasPart(global::Autodesk.Navisworks.Api.Interop.LcNvViewPointParts.LCNVVIEW_VIEWPOINT))
                    {
                        bool showWarning = false;
                        // The key groupName\name must match the key built by the COM pass, or the
                        // warning stays false.
                        warnings.TryGetValue(groupName + "\\" + savedItem.DisplayName, out showWarning);
                        groupsViews.Add(new ViewViewModel
                        {
                            Group = groupName,
                            GroupOrder = groupOrder,
                            Id = Guid.NewGuid().ToString(),
                            ShowWarning = showWarning,
                            Name = savedItem.DisplayName,
                            ViewObject = viewpoint
                        });
                    }
                }
            }
            return groupsViews;
        }

        private Dictionary<string, bool> GetSavedViewsWarnings()
        {
            var viewsWarning = new Dictionary<string, bool>();
            // The hide and material flags are read from the COM saved views, walked in the same
            // shape as the .NET tree.
            var views = global::Autodesk.Navisworks.Api.ComApi.ComApiBridge.State.SavedViews();
            foreach (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpSavedView item in views)
            {
                var folder = item as global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpFolderView;
                if (folder != null)
                {
                    GetSavedViewsWarnings(viewsWarning, item.name, folder);
                }
                else
                {
                    var view = item as global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpView;
                    if (view != null)
                    {
                        if (viewsWarning.ContainsKey(view.name))
                        {
                            // Top-level views are keyed by bare name; when names repeat, a warning
                            // from any of them sticks. A view warns when it applies neither
                            // hidden-item nor material overrides.
                            viewsWarning[view.name] = viewsWarning[view.name] || !view.ApplyHideAttribs && !view.ApplyMaterialAttribs;
                        }
                        else
                        {
                            viewsWarning.Add(view.name, !view.ApplyHideAttribs && !view.ApplyMaterialAttribs);
                        }
                    }
                }
            }
            return viewsWarning;
        }

        private void GetSavedViewsWarnings(Dictionary<string, bool> viewWarnings, string groupName, global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpFolderView groupRoot, int groupOrder = 1)
        {
            foreach (global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpSavedView savedItem in groupRoot.SavedViews())
            {
                var group = savedItem as global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpFolderView;
                if (group != null)
                {
                    // This mirrors the .NET walk's path rule so both sides produce the same keys.
                    var currentGroupName = string.IsNullOrEmpty(groupName)
                                                ? Properties.Resources.ViewToIssuesUnassignedGroup + "\\" + savedItem.name
                                                : groupName + "\\" + savedItem.name;
                    var currentGroupOrder = string.IsNullOrEmpty(groupName) ? 0 : groupOrder;
                    GetSavedViewsWarnings(viewWarnings, currentGroupName, group, currentGroupOrder);
                }
                else
                {
                    var savedView = savedItem as global::Autodesk.Navisworks.Api.Interop.ComApi.InwOpView;
                    if (savedView != null)
                    {
                        var viewName = groupName + "\\" + savedItem.name;
                        var shouldShowWarning = !savedView.ApplyHideAttribs && !savedView.ApplyMaterialAttribs;
                        // Missing keys read as false; OR-ing means two views sharing a path warn
                        // if either one would.
                        viewWarnings.TryGetValue(viewName, out bool isShowingWarnings);
                        viewWarnings[viewName] = isShowingWarnings || shouldShowWarning;
                    }
                }
            }
        }

        private string GetIssueDescriptionFromRedLines(View view)
        {
            // The active view's redlines arrive as JSON and are flattened into description text by
            // the helper.
            var redLinesDto = JsonConvert.DeserializeObject<RedLinesDto>(view.GetRedlines());
            return RedLinesHelper.ConvertRedLinesToIssueDescriptionString(redLinesDto.Values);
        }
    }
}
