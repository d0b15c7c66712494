using System;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// Asks the host for a cell's tooltip; the tooltip shows only when the host sets
    /// ToolTipUpdated, after updating the cell's ToolTipText.
    /// </summary>
    public class ToolTipRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// True when the cell's text does not fit in the cell.
        /// </summary>
        public bool IsCellTextTruncated { get; set; }

        public bool ToolTipUpdated { get; set; }
    }
}
