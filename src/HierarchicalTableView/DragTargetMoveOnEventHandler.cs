/*
 * Callback signature for a drag moving over a target node, with drag-target event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DragTargetMoveOnEventHandler(TableNode node, DragTargetEventArgs args);
}
