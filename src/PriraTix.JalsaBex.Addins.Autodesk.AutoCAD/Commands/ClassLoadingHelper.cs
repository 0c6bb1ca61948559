/*
 * Names six types with typeof inside LoadTypesOnStartup, so running it makes the runtime resolve
 * and load the assemblies that define them; the local variable is overwritten and never read.
 */
using System.Runtime.InteropServices;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.DragDrop.Behaviors;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public static class LoadAssembliesOnStartup
{
    internal static void LoadTypesOnStartup()
    {
        System.Type type = typeof(gs.LinearFalloff);
        type = typeof(System.Windows.CanExecuteChangedEventManager);
        type = typeof(GridViewDragDrop);
        type = typeof(RadAutoCompleteBoxItemAutomationPeer);
        type = typeof(LayoutControlExpanderGroupAutomationPeer);
        type = typeof(Telerik.Expressions.ExpressionFunctionContext);
    }
}
