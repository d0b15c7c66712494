/*
 * Callback signature carrying the scroll-change event data of the table view.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void DataGridScrollChangedEventHandler(HTVScrollChangedEventArgs args);
}
