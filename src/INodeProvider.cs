/*
 * Contract for supplying a node's children, its descendants or its child count, with reset hooks
 * for all nodes or for a single node.
 */
using ElneTo.HierarchicalTableView;

namespace ElneTo
{
    public interface INodeProvider
    {
        void GetChildrenForNode(TableNode parent);
        void GetDescendatsForNode(TableNode parent);
        int GetChildrenCount(TableNode parent);

        void Reset();
        void ResetNode(TableNode node);
    }
}
