/*
 * Callback signature for a request to end text editing in a cell, given its node, column and event
 * data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void TextEditingEndRequestedEventHandler(TableNode node, DataGridBoundTemplateColumn column, TextEditingEndRequestedEventArgs args);
}
