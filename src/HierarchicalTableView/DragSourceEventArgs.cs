using System;
using System.Collections.Generic;
using System.Windows;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// A drag started from the grid: the dragged nodes, the effects allowed, and at the end the
    /// effect the drop had.
    /// </summary>
    public class DragSourceEventArgs : EventArgs
    {
        public DragSourceEventArgs(List<TableNode> nodes)
        {
            Nodes = nodes;
            AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
        }

        /// <summary>
        /// The selected nodes in row order.
        /// </summary>
        public List<TableNode> Nodes { get; private set; }

        /// <summary>
        /// The host may narrow these in DragStarted.
        /// </summary>
        public DragDropEffects AllowedEffects { get; set; }

        /// <summary>
        /// The result of the drop, set before DragEnd.
        /// </summary>
        public DragDropEffects Effects { get; set; }
    }
}
