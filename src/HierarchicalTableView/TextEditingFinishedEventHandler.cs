/*
 * Callback signature reporting a finished cell edit's text and whether it was accepted.
 */
namespace ElneTo.HierarchicalTableView
{    
    public delegate void TextEditingFinishedEventHandler(TableNode node, DataGridBoundTemplateColumn column, string actualText, bool didAccept);
}
