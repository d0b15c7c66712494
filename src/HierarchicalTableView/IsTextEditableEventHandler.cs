/*
 * Callback signature returning a bool verdict on a cell, given its node, column and current text.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate bool IsTextEditableEventHandler(TableNode node, DataGridBoundTemplateColumn column, string actualText);
}
