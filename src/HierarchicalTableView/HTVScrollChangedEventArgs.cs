/*
 * Copies the numbers from a WPF scroll change into a plain event argument, which the grid raises
 * through its ScrollChanged event only for the scroll viewer that holds its rows.
 */
using System;
using System.Windows.Controls;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// The offsets, changes and sizes of the rows' scroll viewer after a scroll.
    /// </summary>
    public class HTVScrollChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Each value is copied once, here, so the argument keeps the state of that one scroll even
        /// after the viewer scrolls again.
        /// </summary>
        public HTVScrollChangedEventArgs(ScrollChangedEventArgs e)
        {
            HorizontalOffset = e.HorizontalOffset;
            VerticalOffset = e.VerticalOffset;
            HorizontalChange = e.HorizontalChange;
            // A change is the difference from the previous offset; for example, scrolling from 40
            // to 60 gives a VerticalOffset of 60 and a VerticalChange of 20.
            VerticalChange = e.VerticalChange;
            ViewportWidth = e.ViewportWidth;
            ViewportHeight = e.ViewportHeight;
            ExtentWidth = e.ExtentWidth;
            ExtentHeight = e.ExtentHeight;
        }

        public double HorizontalOffset { get; private set; }
        public double VerticalOffset { get; private set; }
        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public double ViewportWidth { get; private set; }
        public double ViewportHeight { get; private set; }
        public double ExtentWidth { get; private set; }
        public double ExtentHeight { get; private set; }
    }
}
