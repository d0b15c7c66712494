using System.Windows;

namespace ElneTo
{
    /// <summary>
    /// A class that comprises a text box which is to make part of a baloon (aka popup) composition.
    /// </summary>
    public class PopupRTextBox : RTextBox
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PopupRTextBox() : base()
        {
            // default value
            Tag = null;
        }

        /// <summary>
        /// The method that returns the upper left control corner position.
        /// </summary>
        /// <returns></returns>
        public Point GetLTPosition()
        {
            // The position lives in Tag: null gives (0,0), a Point is unboxed, and any other value
            // makes the cast throw InvalidCastException.
            if (Tag == null)
            {
                return new Point(0, 0);
            }
            return (Point)Tag;
        }

        /// <summary>
        /// The method that sets the upper left control corner position.
        /// </summary>
        /// <param name="pt"></param>
        public void SetLTPosition(Point pt)
        {
            Tag = pt;
        }
    }
}
