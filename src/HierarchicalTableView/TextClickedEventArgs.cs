using System;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// The text of the clicked cell; the host sets Handled to stop the mouse event.
    /// </summary>
    public class TextClickedEventArgs : EventArgs
    {
        public TextClickedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public bool Handled { get; set; }
    }
}
