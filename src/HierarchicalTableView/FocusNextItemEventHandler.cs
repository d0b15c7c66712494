/*
 * Callback signature taking a single flag, nextItem, for moving focus between items.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void FocusNextItemEventHandler(bool nextItem);
}
