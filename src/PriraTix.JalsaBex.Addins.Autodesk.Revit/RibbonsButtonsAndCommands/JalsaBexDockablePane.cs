using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.DockablePanes;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.RibbonsButtonsAndCommands;

/// <summary>
/// The JalsaBex pane, docked beside the project browser. Revit asks for its content when it registers the pane; the panel is put in
/// once the add-in is initialized (<see cref="Configure"/>). Revit work is queued only while the pane shows.
/// </summary>
public class JalsaBexDockablePane : IDockablePaneProvider
{
    /// <summary>
    /// Created up front so Revit has an element to dock at registration, before Configure supplies
    /// the content.
    /// </summary>
    private readonly ContentControl host = new();
    private ExternalEventHandler externalEventHandler;

    public JalsaBexDockablePane(DockablePaneId id, UIControlledApplication application)
    {
        Id = id;
        host.IsVisibleChanged += OnIsVisibleChanged;
    }

    public DockablePaneId Id { get; }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = host;
        data.VisibleByDefault = true;
        // Opens as a tab behind the project browser.
        data.InitialState = new DockablePaneState
        {
            DockPosition = DockPosition.Tabbed,
            TabBehind = BuiltInDockablePanes.ProjectBrowser
        };
    }

    public void Configure(JalsaBexUserControl userControl, JalsaBexViewModel viewModel, ExternalEventHandler eventHandler)
    {
        externalEventHandler = eventHandler;
        userControl.DataContext = viewModel;
        host.Content = userControl;
    }

    /// <summary>
    /// The handler is null until Configure runs, so visibility changes before then have no effect.
    /// </summary>
    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (host.IsVisible)
        {
            externalEventHandler?.Resume();
        }
        else
        {
            externalEventHandler?.Suspend();
        }
    }
}
