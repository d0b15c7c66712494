/*
 * Callback signature for a context-menu request on a cell, given its node, column and event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void ContextMenuRequestedEventHandler(TableNode node, DataGridBoundTemplateColumn column, ContextMenuRequestedEventArgs args);
}
