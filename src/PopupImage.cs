using System;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// A class that comprises an image which is to make part of a baloon (aka popup) composition.
    /// </summary>
    public class PopupImage : Image
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hBitmap">Native bitmap handler.</param>
        public PopupImage(IntPtr hBitmap)
        {
            // IntPtr.Zero means no palette. The whole bitmap is taken, and Stretch.Fill scales it
            // to the control's bounds, ignoring aspect ratio.
            Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                            IntPtr.Zero,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // set that image should fill out the width & height of the rectangle
            Stretch = Stretch.Fill;
        }
    }
}
