using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// Cell Content Presenter.
    /// </summary>
    public partial class CellContentPresenter : CellContentBase
    {
        /// <summary>
        /// Fired when one of the content icons is clicked.
        /// </summary>
        public event EventHandler<HierarchicalTableView.IconClickedEventArgs> OnIconClicked;
        /// <summary>
        /// Fired when one of the content icons is double clicked.
        /// </summary>
        public event EventHandler<HierarchicalTableView.IconClickedEventArgs> OnIconDoubleClicked;
        /// <summary>
        /// Fired when the cell text is clicked.
        /// </summary>
        public event EventHandler<HierarchicalTableView.TextClickedEventArgs> OnTextClicked;
        /// <summary>
        /// Fired when the cell text is double clicked.
        /// </summary>
        public event EventHandler<HierarchicalTableView.TextClickedEventArgs> OnTextDoubleClicked;
        /// <summary>
        /// Fired after a tool tip is installed but has not yet been displayed.
        /// </summary>
        public event EventHandler<HierarchicalTableView.ToolTipRequestedEventArgs> OnToolTipRequested;

        /// <summary>
        /// Set by the press of a double click so the following release does not also report a
        /// single click. Text and icons share this flag.
        /// </summary>
        private bool wasDoubleClick;

        /// <summary>
        /// Constructs the Cell Content Presenter.
        /// </summary>
        public CellContentPresenter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the cell text being double clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                var args = new HierarchicalTableView.TextClickedEventArgs(textBlock.Text);
                // ClickCount is 2 only on the second press. The first press of a double click
                // still reports a single click on its release, so a double click reports a click
                // and then a double click.
                if (e.ClickCount == 2)
                {
                    wasDoubleClick = true;
                    OnTextDoubleClicked?.Invoke(this, args);
                }
                else
                {
                    wasDoubleClick = false;
                }

                // The host decides whether the event keeps routing. On a single press the args
                // never reach the host, so their default is used.
                e.Handled = args.Handled;
            }
        }

        /// <summary>
        /// Handles the cell text being clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                var args = new HierarchicalTableView.TextClickedEventArgs(textBlock.Text);
                if (!wasDoubleClick)
                {
                    OnTextClicked?.Invoke(this, args);
                }
                // Cleared after every release so the next click starts fresh.
                wasDoubleClick = false;
                e.Handled = args.Handled;
            }
        }

        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Image image)
            {
                // Images whose Tag is not an int are ignored. The int is the value passed to the
                // host.
                if (image.Tag is int i)
                {
                    var args = new HierarchicalTableView.IconClickedEventArgs(i);
                    if (e.ClickCount == 2)
                    {
                        wasDoubleClick = true;
                        OnIconDoubleClicked?.Invoke(this, args);
                    }
                    else
                    {
                        wasDoubleClick = false;
                    }

                    e.Handled = args.Handled;
                }
            }
        }

        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Image image)
            {
                if (image.Tag is int i)
                {
                    var args = new HierarchicalTableView.IconClickedEventArgs(i);
                    if (!wasDoubleClick)
                    {
                        OnIconClicked?.Invoke(this, args);
                    }
                    else
                    {
                        // Here the flag is cleared only by the release that ends a double click.
                        wasDoubleClick = false;
                    }

                    e.Handled = args.Handled;
                }
            }
        }

        /// <summary>
        /// Sets up the tool tip when the cell is hovered if the text is colliding with the
        /// boundaries of the cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBlock_ToolTipOpens(object sender, RoutedEventArgs e)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            // The text is measured with the block's own font, culture, flow direction and DPI, and
            // wrapped at the block's current width.
            var formattedText = new FormattedText(
                textBlock.Text,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip)
            {
                MaxTextWidth = textBlock.ActualWidth
            };
            // The text counts as truncated if the wrapped text is taller than the block, or if its
            // narrowest possible layout is wider than the block. For example, a block 16 high
            // where the text wraps to 32, or a word needing 95 in a block 80 wide.
            var args = new HierarchicalTableView.ToolTipRequestedEventArgs();
            args.IsCellTextTruncated = formattedText.Height > textBlock.ActualHeight || formattedText.MinWidth > formattedText.MaxTextWidth;
            OnToolTipRequested?.Invoke(this, args);
            // Marking the event handled cancels the tooltip unless the host reports it updated it.
            e.Handled = !args.ToolTipUpdated;
        }

        /// <summary>
        /// Returns the rectangle of the text block in relation to the parent DataGrid.
        /// </summary>
        /// <returns></returns>
        public Rect GetTextBlockRect()
        {
            // An empty Rect is returned when there is no DataGrid ancestor.
            var blockRect = new Rect();
            var dataGrid = TreeHelper.TryFindParent<DataGrid>(textBlock);
            if (dataGrid != null)
            {
                // The block's own bounds, from the origin to its actual size, are mapped into the
                // grid's coordinates.
                blockRect = textBlock.TransformToAncestor(dataGrid).TransformBounds(new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(textBlock.ActualWidth, textBlock.ActualHeight)));
            }

            return blockRect;
        }

        /// <summary>
        /// Returns the rectangles of the icons in relation to the parent DataGrid.
        /// </summary>
        /// <returns></returns>
        public List<Rect> GetIconBlockRects()
        {
            var iconRects = new List<Rect>();
            var dataGrid = TreeHelper.TryFindParent<DataGrid>(imageBlock);
            if (dataGrid != null)
            {
                // One rectangle per item, in Items order, sized by each container's RenderSize.
                foreach (var item in imageBlock.Items)
                {
                    var uie = (UIElement)imageBlock.ItemContainerGenerator.ContainerFromItem(item);
                    var blockRect = uie.TransformToAncestor(dataGrid).TransformBounds(new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(uie.RenderSize.Width, uie.RenderSize.Height)));
                    iconRects.Add(blockRect);
                }
            }

            return iconRects;
        }
    }
}
