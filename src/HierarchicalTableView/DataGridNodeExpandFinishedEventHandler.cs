/*
 * Callback signature receiving the node whose expansion has finished.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DataGridNodeExpandFinishedEventHandler(TableNode node);
}
