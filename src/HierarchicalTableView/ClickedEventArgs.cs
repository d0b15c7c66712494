using System;
using System.Windows;
using System.Windows.Input;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// Where a cell or header was clicked, and which modifier keys were down.
    /// </summary>
    public class ClickedEventArgs : EventArgs
    {
        public ClickedEventArgs(Point position, ModifierKeys modifiers)
        {
            Position = position;
            Modifiers = modifiers;
        }

        /// <summary>
        /// The click point, relative to the grid.
        /// </summary>
        public Point Position { get; private set; }

        public ModifierKeys Modifiers { get; private set; }
    }
}
