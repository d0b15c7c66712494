/*
 * Plain mouse event data: position, pressed buttons, modifier keys, a timestamp and a double-click
 * flag.
 */
namespace ElneTo
{
    public class WPFMouseEventArg : System.EventArgs
    {
        public double x;
        public double y;
        public bool left;
        public bool right;
        public bool middle;
        public bool ctrlKey;
        public bool shiftKey;
        public bool altKey;
        public bool cmdKey;
        public int timestamp;
        public bool doubleclick;
    }
}
