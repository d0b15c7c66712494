using System.Windows;
using System.Windows.Controls;

namespace ElneTo
{
    /// <summary>
    /// A class that comprises a label which is to make part of a baloon (aka popup) composition.
    /// </summary>
    public class PopupLabel : Label
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="itxt">Simple text representation (see corresponding class in a simple text module). </param>
        public PopupLabel(ISimpleText itxt)
        {
            var text = new SimpleText(itxt);
            Content = text.GetText();
            text.SetControlProperties(this);
            // Set after SetControlProperties so these zeros win and the text sits flush with the
            // control's corner.
            Margin = new Thickness(0);
            Padding = new Thickness(0);
            // default value
            Tag = null;
        }

        /// <summary>
        /// The method that returns the upper left control corner position.
        /// </summary>
        /// <returns></returns>
        public Point GetLTPosition()
        {
            // Tag holds the position and is null until SetLTPosition runs, giving (0,0). Any
            // non-Point value in Tag makes the cast throw.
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
