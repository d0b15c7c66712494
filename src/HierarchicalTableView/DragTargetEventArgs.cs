using System;
using System.Windows;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// A drag over a row or a drop on it; the host sets Effects and TargetFeedback.
    /// </summary>
    public class DragTargetEventArgs : EventArgs
    {
        public DragTargetEventArgs(IDataObject data, DragDropEffects allowedEffects, DragDropKeyStates keyStates, Point position, HierarchicalDataGrid.DragInfo.RelativePosition relativePosition)
        {
            Data = data;
            AllowedEffects = allowedEffects;
            KeyStates = keyStates;
            Position = position;
            RelativePosition = relativePosition;
            Effects = DragDropEffects.None;
            TargetFeedback = HierarchicalDataGrid.DragInfo.TargetFeedback.Selection;
        }

        public IDataObject Data { get; private set; }

        public DragDropEffects AllowedEffects { get; private set; }

        public DragDropKeyStates KeyStates { get; private set; }

        /// <summary>
        /// The mouse point, relative to the grid.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// Where the mouse is on the target row: its upper quarter is above, its lower quarter
        /// below, the rest on it.
        /// </summary>
        public HierarchicalDataGrid.DragInfo.RelativePosition RelativePosition { get; private set; }

        /// <summary>
        /// What the drop would do; None refuses it.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        public HierarchicalDataGrid.DragInfo.TargetFeedback TargetFeedback { get; set; }
    }
}
