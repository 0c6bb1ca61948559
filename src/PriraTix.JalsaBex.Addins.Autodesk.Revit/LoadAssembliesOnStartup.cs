using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using gs;
using Telerik.Windows.DragDrop.Behaviors;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

/// <summary>
/// Causes all types to be loaded from the assemblies referenced by this project by explicitly referencing the
/// type in a method. The purpose is to eagerly load the types so that assembly resolution can happen
/// independently for each addin in the case where multiple addins use the same library.
/// </summary>       
public static class LoadAssembliesOnStartup
{
    /// <summary>
    /// Referencing each type makes its assembly load when this method runs. The value of t is never
    /// used; the assignments only keep the statements valid.
    /// </summary>
    internal static void LoadTypesOnStartup()
    {
        Type t;
        _ = t = typeof(LinearFalloff); // Geometry3Sharp
        _ = t = typeof(CanExecuteChangedEventManager); // Presentation Core
        _ = t = typeof(GridViewDragDrop); // Telerik DragDrop
        _ = t = typeof(Telerik.Windows.Automation.Peers.RadAutoCompleteBoxItemAutomationPeer); // Telerik Automation Peers
        _ = t = typeof(Telerik.Windows.Automation.Peers.LayoutControlExpanderGroupAutomationPeer); // Telerik Automation Peers
        _ = t = typeof(Telerik.Expressions.ExpressionFunctionContext); // Telerik Expressions
    }
}

public enum JalsaBexLengthUnit
{
    Meters = 0,
    Feet = 1
}
