/*
 * Callback signature for a click on a column header, with click details.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void HeaderClickedEventHandler(DataGridBoundTemplateColumn column, ClickedEventArgs args);
}
