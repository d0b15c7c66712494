/*
 * Callback signature returning a bool when text editing of a cell is requested, given its current
 * text.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate bool TextEditingStartRequestedEventHandler(TableNode node, DataGridBoundTemplateColumn column, string actualText);
}
