using System;

namespace ElneTo.HierarchicalTableView
{
    /// <summary>
    /// A change of the edited text; the host sets CancelEdit to reject it, with ErrorString shown
    /// to the user.
    /// </summary>
    public class TextEditingChangeRequestedEventArgs : EventArgs
    {
        public TextEditingChangeRequestedEventArgs(string oldText, string newText)
        {
            OldText = oldText;
            NewText = newText;
        }

        public string OldText { get; private set; }

        public string NewText { get; private set; }

        public bool CancelEdit { get; set; }

        public string ErrorString { get; set; }
    }
}
