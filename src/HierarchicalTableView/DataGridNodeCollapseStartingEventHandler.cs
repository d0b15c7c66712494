/*
 * Callback signature receiving the node whose collapse is starting.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DataGridNodeCollapseStartingEventHandler(TableNode node);
}
