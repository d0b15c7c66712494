namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// Data that a host attaches to a node through TableNode.DGExtension.
    /// </summary>
    public interface ITableNodeExtension
    {
    }
}
