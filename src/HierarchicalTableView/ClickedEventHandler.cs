/*
 * Callback signature for a click on a cell, given its row node, column and click details.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void ClickedEventHandler(TableNode node, DataGridBoundTemplateColumn column, ClickedEventArgs args);
}
