/*
 * Parameterless callback signature for a selection change; handlers receive no details.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void SelectionChangedEventHandler();
}
