/*
 * Revit ribbon commands and availability checks for the add-in. The show and hide commands open or
 * close the same dockable pane, found through `Constants.DockablePanelGuid`. The help command
 * picks one of three actions from the modifier keys held at click time. The settings command and
 * its availability check look up the loaded `JalsaBexApp` and pass the request to its main window
 * view model. The other availability classes switch buttons off unless a document is open, and the
 * publish button also needs a permission check to pass.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Services;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

[Transaction(TransactionMode.ReadOnly)]
public class HideDockableWindow : IExternalCommand
{
    public Result Execute(
        ExternalCommandData commandData, 
        ref string message, 
        ElementSet elements)
    {
        // Get and hide the dockable pane
        var dockablePaneId = new DockablePaneId(Constants.DockablePanelGuid);
        // The pane id is rebuilt on each call from the shared constant, so the show and hide
        // commands always target the same pane.
        commandData.Application.GetDockablePane(dockablePaneId).Hide();       

        return Result.Succeeded;
    }
}

/// <summary>
/// Greys out the open button until a document is active in the UI.
/// </summary>
public class OpenJalsaBexAvailability : IExternalCommandAvailability 
{
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) =>
        applicationData.ActiveUIDocument != null;
}

[Transaction(TransactionMode.ReadOnly)]
public class ShowJalsaBexDockPanel : IExternalCommand
{
    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
    {
        // Get and show the dockable pane
        var dockablePaneId = new DockablePaneId(Constants.DockablePanelGuid);
        commandData.Application.GetDockablePane(dockablePaneId).Show();

        return Result.Succeeded;
    }
}

[Transaction(TransactionMode.ReadOnly)]
public class ShowJalsaBexHelp : IExternalCommand
{
    /// <summary>
    /// Left Ctrl is tested first, so Ctrl+Shift generates GUIDs rather than showing diagnostics.
    /// Right-hand Ctrl or Shift alone falls through to help.
    /// </summary>
    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements) =>
        Keyboard.IsKeyDown(Key.LeftCtrl)
            ? GenerateRevitAndIfcGuids(commandData.Application.ActiveUIDocument)
            :  Keyboard.IsKeyDown(Key.LeftShift)
                ? ShowDiagnostics(commandData.Application.Application.VersionNumber)
                : Help();


    private static Result GenerateRevitAndIfcGuids(UIDocument doc)
    {
        Utils.DiagnosticsTools.GenerateRevitAndIfcGuids(doc);
        return Result.Succeeded;
    }

    private static Result ShowDiagnostics(string revitVersion)
    {
        Utils.DiagnosticsTools.ShowDiagnosticsWindow(revitVersion);
        return Result.Succeeded;
    }

    private static Result Help()
    {
        // Open in the browser
        var url = Resources.Url_Help;

        // A null or empty help URL skips the launch, and the command still reports success.
        if (!string.IsNullOrEmpty(url))
        {
            // `UseShellExecute` set to true hands the URL to the shell, which opens it with the
            // registered handler instead of running it as an executable.
            var psi = new ProcessStartInfo()
            {
                FileName = url,
                UseShellExecute = true,
            };
            Process.Start(psi);
        }

        return Result.Succeeded;
    }
}

[Transaction(TransactionMode.ReadOnly)]
public class ShowJalsaBexSettings : IExternalCommand
{
    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
    {
        // If no `JalsaBexApp` is loaded, the null-conditional makes this a no-op and the command
        // still returns success.
        commandData.Application.LoadedApplications
            .OfType<JalsaBexApp>()
                .FirstOrDefault()?.CommandManager.MainWindowViewModel.OpenSettingsCommand
                .Execute(null);

        return Result.Succeeded;
    }
}

public class ShowJalsaBexSettingsAvailability : IExternalCommandAvailability
{
    /// <summary>
    /// Returns false when the add-in application is absent. Otherwise the result depends on the
    /// settings command's own `CanExecute`.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) =>
        applicationData.LoadedApplications
            .OfType<JalsaBexApp>()
                .FirstOrDefault() is { } bimApp &&
            bimApp.CommandManager.MainWindowViewModel.OpenSettingsCommand.CanExecute(null);
}

public class ShowPublishAvailability : IExternalCommandAvailability
{
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        // The service is resolved from the container on every availability check, before the
        // document tests run.
        var permissionService = IocContainer.Instance.Resolve<IPermissionService>();

        // Short-circuit order means the permission check only runs for an open project that is not
        // a family document.
        return applicationData.ActiveUIDocument != null &&
            !applicationData.ActiveUIDocument.Document.IsFamilyDocument &&
            permissionService.CanAddModelsSheets();
    }
}
