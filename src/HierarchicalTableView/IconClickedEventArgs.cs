using System;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// Which of a cell's icons was clicked; the host sets Handled to stop the mouse event.
    /// </summary>
    public class IconClickedEventArgs : EventArgs
    {
        public IconClickedEventArgs(int iconIndex)
        {
            IconIndex = iconIndex;
        }

        /// <summary>
        /// Index of the icon in the cell's Icons.
        /// </summary>
        public int IconIndex { get; private set; }

        public bool Handled { get; set; }
    }
}
