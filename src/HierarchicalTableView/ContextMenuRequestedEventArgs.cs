using System;
using System.Windows;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// Where the host should show its context menu.
    /// </summary>
    public class ContextMenuRequestedEventArgs : EventArgs
    {
        public ContextMenuRequestedEventArgs(Point position, Point screenPosition)
        {
            Position = position;
            ScreenPosition = screenPosition;
        }

        /// <summary>
        /// The right click point, relative to the grid.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// The same point in screen pixels.
        /// </summary>
        public Point ScreenPosition { get; private set; }
    }
}
