namespace ElneTo
{
    /// <summary>
    /// This class declares properties for a baloon (aka popup).
    /// </summary>
    public class BalloonProperties
    {
        /// <summary>
        /// Contains a visual arrow height in pixels.
        /// </summary>
        public int ArrowHeight { get; set; }

        /// <summary>
        /// Contains a visual arrow type style.
        /// </summary>
        public LineType ArrowType { get; set; }

        /// <summary>
        /// Contains a rounded balloon corner radius in pixels.
        /// </summary>
        public int RectangleRadius { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BalloonProperties()
        {
            // set default values
            ArrowType = LineType.Straight;
            // Gives an arrow base of 10 / 1.33, about 7.52 pixels.
            ArrowHeight = 10;
            // Radius 3 draws each corner arc in three slices, with two interior points.
            RectangleRadius = 3;
        }

        /// <summary>
        /// An enumeration with visual arrow (balloon's peek) styles.
        /// </summary>
        public enum LineType { Straight, Bezier };
    }
}
