using System;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// A class that comprises an icon which is to make part of a baloon (aka popup) composition.
    /// </summary>
    public class PopupIcon : Image
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hIco">Native icon handler.</param>
        public PopupIcon(IntPtr hIco)
        {
            // Int32Rect.Empty takes the whole icon at its native size. Stretch.Fill then scales it
            // to the control's bounds without keeping the aspect ratio.
            Source = Imaging.CreateBitmapSourceFromHIcon(
                            hIco,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // set that image should fill out the width & height of the rectangle
            Stretch = Stretch.Fill;
        }
    }
}
