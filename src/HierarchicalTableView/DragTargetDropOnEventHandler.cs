/*
 * Callback signature for a drop onto a target node, with drag-target event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DragTargetDropOnEventHandler(TableNode node, DragTargetEventArgs args);
}
