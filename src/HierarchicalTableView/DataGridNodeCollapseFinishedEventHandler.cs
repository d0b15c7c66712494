/*
 * Callback signature receiving the node whose collapse has finished.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DataGridNodeCollapseFinishedEventHandler(TableNode node);
}
