using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ElneTo
{
    public class Utils
    {
        const int MDT_Effective_DPI = 0;
        const int MONITOR_DEFAULTTONEAREST = 2;


        [DllImport("user32.dll")]
        static extern IntPtr MonitorFromRect([In] ref Int32Rect rect, Int32 dwFlags);

        [DllImport("shcore.dll")]
        static extern uint GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

        public static int GetDPIFromPoint(Point p)
        {
            // A 1x1 rectangle at the point selects the monitor that holds that pixel. The native
            // RECT reads the last two fields as right and bottom, not width and height.
            Int32Rect rect = new Int32Rect((int)p.X, (int)p.Y, (int)p.X + 1, (int)p.Y + 1);
            // With DEFAULTTONEAREST, a point outside every monitor still maps to the closest one.
            IntPtr hm = MonitorFromRect(ref rect, MONITOR_DEFAULTTONEAREST);
            // 96 is the fallback kept if GetDpiForMonitor fails; only the X value is returned, for
            // example 144 at 150% scale.
            uint dpiX = 96;
            uint dpiY = 96;
            GetDpiForMonitor(hm, MDT_Effective_DPI, out dpiX, out dpiY);
            return (int)dpiX;
        }
    }   
}
