/*
 * Wraps a text box that edits a cell. Each text change is offered to subscribers, who may veto it.
 * On a veto the previous text is restored and an error is shown, and a timer clears that error
 * after three seconds. An accepted change becomes the new LastString and is then passed on as an
 * end request, whose cancel flag only sets the error.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Linq;

namespace ElneTo
{
    /// <summary>
    /// Interaction logic for CellContentEditor.xaml
    /// </summary>
    public partial class CellContentEditor : CellContentBase
    {
        /// <summary>
        /// The last accepted text, used as the old value in the next change request and restored
        /// when a change is vetoed.
        /// </summary>
        private string LastString { get; set; }

        public event EventHandler<HierarchicalTableView.TextEditingChangeRequestedEventArgs> OnTextEditingChangeRequested;
        public event EventHandler<HierarchicalTableView.TextEditingEndRequestedEventArgs> OnTextEditingEndRequested;

        /// <summary>
        /// True for any non-empty Error, and notified together with it by the Error setter.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(Error);

        private string error = "";
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                NotifyPropertyChanged("Error");
                NotifyPropertyChanged("HasError");
            }
        }

        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        public CellContentEditor()
        {

            InitializeComponent();

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // A vetoed edit keeps its error visible for three seconds, until the tick clears it
            // and stops the timer.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            LastString = textBox.Text;
        }

        private void textBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The selection is queued on the dispatcher rather than run at once, so it is made
            // after the focus event has been processed.
            textBox.Dispatcher.BeginInvoke((Action)(() => { textBox.SelectAll(); }));
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            Error = "";
            (sender as System.Windows.Threading.DispatcherTimer).Stop();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Changes made before the box is loaded, such as the initial text, are recorded as
            // LastString without raising any events.
            if (textBox.IsLoaded)
            {
                var textEditingChangeRequestedEventArgs = new HierarchicalTableView.TextEditingChangeRequestedEventArgs(LastString, textBox.Text);
                OnTextEditingChangeRequested?.Invoke(this, textEditingChangeRequestedEventArgs);
                if (textEditingChangeRequestedEventArgs.CancelEdit)
                {
                    // Setting Text here raises TextChanged again, re-entering this handler with
                    // the restored text.
                    textBox.Text = LastString;
                    // The caret goes to the offset of the first change, where the rejected input
                    // began.
                    textBox.CaretIndex = e.Changes.ElementAt(0).Offset;
                    Error = textEditingChangeRequestedEventArgs.ErrorString;
                    dispatcherTimer.Start();
                    e.Handled = true;
                }
                else
                {
                    LastString = textBox.Text;
                    var args = new HierarchicalTableView.TextEditingEndRequestedEventArgs(textBox.Text);
                    OnTextEditingEndRequested?.Invoke(this, args);

                    // A cancelled end request does not revert the text. It only shows its error,
                    // and the timer is not started, so the error stays until the next change.
                    Error = args.CancelEdit ? args.ErrorString : "";
                }
            }
            else
                LastString = textBox.Text;


        }

        private void textBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            e.Handled = true;

        }
    }
}
