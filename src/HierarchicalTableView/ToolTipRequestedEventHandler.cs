/*
 * Callback signature for a tooltip request on a cell, given its node, column and event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void ToolTipRequestedEventHandler(TableNode node, DataGridBoundTemplateColumn column, ToolTipRequestedEventArgs args);
}
