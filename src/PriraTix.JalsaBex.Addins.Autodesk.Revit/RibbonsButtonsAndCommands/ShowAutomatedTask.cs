using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.RibbonsButtonsAndCommands;

/// <summary>
/// Schedules an automated publish: the publish settings of the active model (IFC views and sheets) go to the schedule window.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ShowAutomatedTask : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // InitializeChildren runs before Schedule. The command always reports success, whatever
        // the scheduling outcome.
        var viewModel = IocContainer.Instance.Resolve<PublishViewModelBase>();
        viewModel.InitializeChildren();
        viewModel.Schedule();
        return Result.Succeeded;
    }
}
