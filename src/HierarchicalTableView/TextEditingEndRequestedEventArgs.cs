using System;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// The edited text as it would be accepted; the host sets CancelEdit, with ErrorString, when
    /// the text is not acceptable.
    /// </summary>
    public class TextEditingEndRequestedEventArgs : EventArgs
    {
        public TextEditingEndRequestedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public bool CancelEdit { get; set; }

        public string ErrorString { get; set; }
    }
}
