using System.Windows.Controls;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// A class that comprises a solid line which is to make part of a baloon (aka popup) composition.
    /// </summary>
    public class PopupSeparator : Separator
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="red">The color red component.</param>
        /// <param name="green">The color green component.</param>
        /// <param name="blue">The color blue component.</param>
        public PopupSeparator(int red, int green, int blue)
        {
            // Alpha 255 makes the colour opaque. The byte casts keep only the low 8 bits, so 256
            // becomes 0 and -1 becomes 255.
            Background = new SolidColorBrush(Color.FromArgb(255, (byte)red, (byte)green, (byte)blue));
        }
    }
}
