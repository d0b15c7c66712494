/*
 * Holds one table cell's display state as bindable properties: text, icons, colors, font,
 * decorations and tooltip. Each setter compares the incoming value with the stored one. It raises
 * PropertyChanged under its own property name only when they differ, so re-assigning an equal
 * value stays silent. Equality depends on the type. Strings, doubles, FontStyle and FontWeight
 * compare by value. Brushes and collections compare by reference, so a distinct but identical
 * object still counts as a change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElneTo.HierarchicalTableView
{    
    // Represents a cell in the hierarchical table
    public class TableCell : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Owning row, fixed at construction; the private setter keeps a cell from being attached
        /// to a different node later.
        /// </summary>
        public TableNode Parent { get; private set; }

        private string text;
        /// <summary>
        /// Starts as an empty collection rather than null, so bindings can enumerate it at once.
        /// Adding or removing items bypasses the Icons setter and relies on the collection's own
        /// change events.
        /// </summary>
        private ObservableCollection<IconSource> icons = new ObservableCollection<IconSource>();
        private Brush customBackgroundColor;
        private Brush customForegroundColor;

        /// <summary>
        /// Defaults every new cell to Segoe UI at size 12 (WPF device-independent units), normal
        /// style and weight, and no decorations.
        /// </summary>
        private FontFamily fontFamily = new FontFamily("Segoe UI");
        private double fontSize = 12;
        private FontStyle fontStyle = System.Windows.FontStyles.Normal;
        private FontWeight fontWeight = FontWeights.Normal;
        private TextDecorationCollection textDecorations = new TextDecorationCollection();

        /// <summary>
        /// Empty rather than null, so a cell with no tooltip still binds and compares as a string.
        /// </summary>
        private string toolTipText = "";

        public TableCell(TableNode parent)
        {
            Parent = parent;
            this.customBackgroundColor = null;
            this.customForegroundColor = null;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter announces itself
        /// without a string literal. The null-conditional call skips raising when no handler is
        /// attached.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Text
        {
            get { return text; }

            set
            {
                // String equality is by value, so assigning equal text from another string
                // instance raises nothing.
                if (text != value)
                {
                    text = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public ObservableCollection<IconSource> Icons
        {
            get { return icons; }

            set
            {
                // Reference comparison: swapping in a different collection notifies even if its
                // contents match.
                if (icons != value)
                {
                    icons = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Brush CustomBackgroundColor
        {
            get { return customBackgroundColor; }

            set
            {
                // Brushes compare by reference, so a new brush of the same color still counts as a
                // change and notifies.
                if (customBackgroundColor != value)
                {
                    customBackgroundColor = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Brush CustomForegroundColor
        {
            get { return customForegroundColor; }

            set
            {
                if (customForegroundColor != value)
                {
                    customForegroundColor = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FontFamily FontFamily
        {
            get { return fontFamily; }
            set
            {
                if (fontFamily != value)
                {
                    fontFamily = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double FontSize
        {
            get { return fontSize; }
            set
            {
                // Plain double comparison; for example, setting 12 on a fresh cell matches the
                // default and raises no event.
                if (fontSize != value)
                {
                    fontSize = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set
            {
                if (fontStyle != value)
                {
                    fontStyle = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                if (fontWeight != value)
                {
                    fontWeight = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return textDecorations; }
            set
            {
                // Compared by reference; adding a decoration to the current collection bypasses
                // this setter and raises no notification from the cell.
                if (textDecorations != value)
                {
                    textDecorations = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                if (toolTipText != value)
                {
                    toolTipText = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
