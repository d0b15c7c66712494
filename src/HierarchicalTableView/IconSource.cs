/*
 * Value type pairing a bitmap with a width and height, used for the entries of TableCell.Icons.
 * Editing a copy read from a collection leaves the stored element unchanged.
 */
using System.Windows.Media.Imaging;

namespace ElneTo.HierarchicalTableView
{    
    // Simple struct for icon data
    public struct IconSource
    {
        public IconSource(BitmapSource source, int width, int height)
        {
            Source = source;
            Width = width;
            Height = height;
        }

        public BitmapSource Source { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
