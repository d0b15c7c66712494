/*
 * Callback signature receiving drag-source event data when a drag ends.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DragEndEventHandler(DragSourceEventArgs args);
}
