/*
 * Contract for filling a node's cells, which LoadCells calls after creating an empty cell
 * dictionary, plus reset hooks.
 */
using ElneTo.HierarchicalTableView;

namespace ElneTo
{
    public interface ICellProvider
    {
        void GetCellForNode(TableNode node);
        void Reset();
        void ResetNode(TableNode node);
    }
}
