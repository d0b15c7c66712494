/*
 * Callback signature for a click on a cell icon, given its node, column and event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void IconClickedEventHandler(TableNode node, DataGridBoundTemplateColumn column, IconClickedEventArgs args);
}
