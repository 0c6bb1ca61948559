// Stand-in for Telerik UI for WPF (commercial, not served): GridViewDragDrop, which the hosts' start-up code names with typeof only.
namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>Drag and drop of grid rows; the add-ins only name the type (to load its assembly early), so it has no members.</summary>
    public static class GridViewDragDrop
    {
    }
}
