/*
 * Callback signature for a requested text-editing change on a node, with its event data.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void TextEditingChangeRequestedEventHandler(TableNode node, TextEditingChangeRequestedEventArgs args);
}
