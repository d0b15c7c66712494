using System.ComponentModel;
using System.Windows.Controls;

namespace ElneTo
{
    /// <summary>
    /// Root of the cell presenter and editor. The grid sets its DataContext to the TableCell of
    /// its column (the row node's Cells[column identifier]), which the XAML binds to.
    /// </summary>
    public class CellContentBase : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
