/*
 * Shows read-only rich text in a borderless, transparent box and reports its laid-out size. Call
 * SetContent, then Measure with a width, then read GetHeight and GetWidth.
 */
namespace ElneTo
{
    /// <summary>
    /// Interaction logic for RTextBox.xaml
    /// </summary>
    public partial class RTextBox : System.Windows.Controls.UserControl
    {
        public RTextBox()
        {
            InitializeComponent();
        }

        public void SetContent(IRichText rText)
        {
            RichText richText = new RichText(rText);
            TxtBox.Document = richText.ToFlowDoc();
            TxtBox.IsReadOnly = true;
            TxtBox.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            TxtBox.Background = System.Windows.Media.Brushes.Transparent;
            TxtBox.ClipToBounds = true;
        }

        public void Measure(double width)
        {
            // Unbounded height lets wrapped text reach its full height, and Arrange makes the
            // actual sizes valid immediately.
            TxtBox.Measure(new System.Windows.Size(width,double.PositiveInfinity));
            TxtBox.Arrange(new System.Windows.Rect(TxtBox.DesiredSize));
        }

        public double GetHeight()
        {
            return TxtBox.ActualHeight;
        }

        public double GetWidth()
        {
            return TxtBox.ActualWidth;
        }
    }
}
