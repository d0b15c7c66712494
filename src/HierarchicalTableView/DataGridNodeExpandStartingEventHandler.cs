/*
 * Callback signature receiving the node whose expansion is starting.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DataGridNodeExpandStartingEventHandler(TableNode node);
}
