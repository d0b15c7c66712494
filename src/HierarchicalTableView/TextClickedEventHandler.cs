/*
 * Callback signature for a click on a cell's text, given its node, column and event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void TextClickedEventHandler(TableNode node, DataGridBoundTemplateColumn column, TextClickedEventArgs args);
}
