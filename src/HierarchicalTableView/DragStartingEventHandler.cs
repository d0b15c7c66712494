/*
 * Parameterless callback signature returning a boolean as a drag is starting.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate bool DragStartingEventHandler();
}
