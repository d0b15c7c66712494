/*
 * Converts between a SolidColorBrush and separate r, g, b, a ints, casting each int to byte on the
 * way in.
 */
using System.Windows;
using System.Windows.Media;

namespace ElneTo
{
    internal class Utility
    {
        public static SolidColorBrush SetTextColor(int r, int g, int b, int a)
        {
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
        }

        public static void GetTextColor(SolidColorBrush txtColor, out int r, out int g, out int b, out int a)
        {
            r = txtColor.Color.R;
            g = txtColor.Color.G;
            b = txtColor.Color.B;
            a = txtColor.Color.A;
        }
    }
}
