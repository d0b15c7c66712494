using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// This class contains a method for the calculation of
    /// an arrow (baloon) geometry.
    /// </summary>
    public class ArrowGeometry
    {
        /// <summary>
        /// The position balloon is pointing to. 
        /// </summary>
        private Point Peek
        {
            get;
            set;
        }
        /// <summary>
        /// The upper left corner of the baloon's rectangle.
        /// </summary>
        private Point UpperLeft
        {
            get;
            set;
        }
        /// <summary>
        /// The bottom right corner of the baloon's rectangle.
        /// </summary>
        private Point BottomRight
        {
            get
            {
                // Computed on each read, so it follows UpperLeft and the size. With UpperLeft
                // (10,20), width 100 and height 40 it is (110,60).
                var p = UpperLeft;
                p.Offset(BalloonWidth, BalloonHeight);
                return p;
            }
        }
        private Point LinePoint
        {
            get;
            set;
        }
        private Point BezierPoint
        {
            get;
            set;
        }
        /// <summary>
        /// Baloon rectangle's width.
        /// </summary>
        private double BalloonWidth
        {
            get;
            set;
        }
        /// <summary>
        /// Baloon rectangle's height.
        /// </summary>
        private double BalloonHeight
        {
            get;
            set;
        }
        /// <summary>
        /// The radius of rounded baloon corners.
        /// </summary>
        private double RectangleRadius
        {
            get;
            set;
        }
        /// <summary>
        /// The list of points that contains the consecutive points representing line segments.
        /// These segments are in turn representing the arrow.
        /// </summary>
        private List<Point> segments = new List<Point>();
        /// <summary>
        /// Indicates whether no point has been added to the figure yet.
        /// </summary>
        private bool IsEmpty = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="prop">Baloon properties</param>
        public ArrowGeometry(BalloonProperties prop)
        {
            Prop = prop;
        }

        private BalloonProperties Prop
        {
            get;
            set;
        }

        /// <summary>
        /// Where the peek lies relative to the rectangle. Outside* are the four diagonal corner
        /// zones. In the edge zones the first letter is the half and the rest is the side: LTop is
        /// above the left half, and TRight is right of the upper half.
        /// </summary>
        private enum PosToRect
        {
            Inside, OutsideLT, OutsideRT, OutsideLB, OutsideRB,
            TLeft, BLeft, TRight, BRight, LTop, RTop, LBottom, RBottom
        }

        /// <summary>
        /// The method that builds a baloon.
        /// Every consecutive baloon is built from the upper left being the first.
        /// </summary>
        /// <param name="balloonPeek">Balloon's peek position.</param>
        /// <param name="upperLeft">Upper left balloon's rectangle corner position.</param>
        /// <param name="balloonWidth">Balloon rectangle width.</param>
        /// <param name="balloonHeight">Balloon rectangle height.</param>
        /// <returns>The path geometry for the arrow (baloon)</returns>
        public PathGeometry GetPath(Point balloonPeek, Point upperLeft, double balloonWidth, double balloonHeight)
        {
            // All inputs are stored before the outline is built, because the helpers read these
            // properties instead of taking arguments.
            BalloonWidth = balloonWidth;
            BalloonHeight = balloonHeight;

            Peek = balloonPeek;
            UpperLeft = upperLeft;
            RectangleRadius = Prop.RectangleRadius;

            // calculate the segments
            CalcSegmentPoints();

            var pg = new PathGeometry()
            {
                Figures = { CreateBalloon() }
            };
            return pg;
        }

        /// <summary>
        /// Returns -1 left of ul, 1 right of br and 0 between; both edges count as inside.
        /// </summary>
        private int XInRect(double x, Point ul, Point br)
        {
            if (x - ul.X < 0)
            {
                return -1;
            }
            if (x - br.X > 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 above ul, 1 below br and 0 between; both edges count as inside.
        /// </summary>
        private int YInRect(double y, Point ul, Point br)
        {
            if (y - ul.Y < 0)
            {
                return -1;
            }
            if (y - br.Y > 0)
            {
                return 1;
            }
            return 0;
        }

        private PosToRect GetPositionToBalloonRect(Point point)
        {
            var ptr = PosToRect.Inside;

            var xs = XInRect(point.X, UpperLeft, BottomRight);
            var ys = YInRect(point.Y, UpperLeft, BottomRight);
            // Diagonal zones are those outside on both axes.
            if (xs > 0 && ys > 0)
            {
                ptr = PosToRect.OutsideRB;
            }
            else if (xs < 0 && ys > 0)
            {
                ptr = PosToRect.OutsideLB;
            }
            else if (xs < 0 && ys < 0)
            {
                ptr = PosToRect.OutsideLT;
            }
            else if (xs > 0 && ys < 0)
            {
                ptr = PosToRect.OutsideRT;
            }
            else if (xs == 0)
            {
                if (ys == 0)
                {
                    ptr = PosToRect.Inside;
                }
                else
                {
                    // Splits at the horizontal midpoint, and a peek exactly over it counts as the
                    // left half. With UpperLeft (0,0) and width 100, a peek at (30,-20) gives LTop
                    // and one at (70,-20) gives RTop.
                    var p = UpperLeft;
                    p.X = (UpperLeft.X + BottomRight.X) / 2;
                    p.Y = BottomRight.Y;
                    xs = XInRect(point.X, UpperLeft, p);
                    if (ys < 0)
                    {
                        ptr = xs == 0 ? PosToRect.LTop : PosToRect.RTop;
                    }
                    else
                    {
                        ptr = xs == 0 ? PosToRect.LBottom : PosToRect.RBottom;
                    }
                }
            }
            else if (ys == 0)
            {
                if (xs == 0)
                {
                    ptr = PosToRect.Inside;
                }
                else
                {
                    // Splits at the vertical midpoint, and a peek exactly level with it counts as
                    // the upper half.
                    var p = UpperLeft;
                    p.Y = (UpperLeft.Y + BottomRight.Y) / 2;
                    p.X = BottomRight.X;
                    ys = YInRect(point.Y, UpperLeft, p);
                    if (xs < 0)
                    {
                        ptr = ys == 0 ? PosToRect.TLeft : PosToRect.BLeft;
                    }
                    else
                    {
                        ptr = ys == 0 ? PosToRect.TRight : PosToRect.BRight;
                    }
                }
            }
            return ptr;
        }

        /// <summary>
        /// Builds the rounded outline clockwise on screen (y grows downward), starting on the top
        /// edge. Edge end points double as arc end points, so the arcs add only interior points.
        /// </summary>
        private void CalcSegmentPoints()
        {
            segments.Clear();
            segments.Add(new Point(UpperLeft.X + RectangleRadius, UpperLeft.Y));
            segments.Add(new Point(BottomRight.X - RectangleRadius, UpperLeft.Y));

            AddArcSegment(new Point(BottomRight.X - RectangleRadius, UpperLeft.Y + RectangleRadius), -1, 1, false);

            segments.Add(new Point(BottomRight.X, UpperLeft.Y + RectangleRadius));
            segments.Add(new Point(BottomRight.X, BottomRight.Y - RectangleRadius));

            AddArcSegment(new Point(BottomRight.X - RectangleRadius, BottomRight.Y - RectangleRadius), 1, 1, true);

            segments.Add(new Point(BottomRight.X - RectangleRadius, BottomRight.Y));
            segments.Add(new Point(UpperLeft.X + RectangleRadius, BottomRight.Y));

            AddArcSegment(new Point(UpperLeft.X + RectangleRadius, BottomRight.Y - RectangleRadius), 1, -1, false);

            segments.Add(new Point(UpperLeft.X, BottomRight.Y - RectangleRadius));
            segments.Add(new Point(UpperLeft.X, UpperLeft.Y + RectangleRadius));

            AddArcSegment(new Point(UpperLeft.X + RectangleRadius, UpperLeft.Y + RectangleRadius), -1, -1, true);
        }

        /// <summary>
        /// Calculates individual points building up an arc only for the sake of the visual effect.
        /// </summary>
        /// <param name="c">The center of an arc</param>
        /// <param name="sgy">Equals '-1', if the arc is located above the center. Otherwise equals '1'</param>
        /// <param name="sgx">Equals '-1', if the arc is located at the arc center left side. Otherwise equals '1'</param>
        /// <param name="incr">If equals 'true' - increments angle, otherwise decrements angle</param>

        private void AddArcSegment(Point c, int sgy, int sgx, bool incr)
        {
            // Slices per quarter arc: the radius truncated to int when at most 5, 5 up to 20, and
            // 10 above 20. A radius under 1 gives 0 slices, the loop never runs, and the two edge
            // points are joined directly.
            int segm = 5;
            if (RectangleRadius <= 5)
            {
                segm = (int)RectangleRadius;
            }
            if (RectangleRadius > 20)
            {
                segm = 10;
            }
            // Angle step. Radius 3 gives 3 slices of π/6 and two points; radius 12 gives 5 slices
            // of π/10 and four points.
            var ka = Math.PI * 0.5 / segm;
            // no need to calculate the first and the last segments as they are non-arc special cases
            for (int i = 1; i < segm; i++)
            {
                // incr picks the sweep direction so the points continue the clockwise order of the
                // outline.
                var a = incr ? ka * i : ka * (segm - i);
                var x = c.X + sgx * RectangleRadius * Math.Cos(a);
                var y = c.Y + sgy * RectangleRadius * Math.Sin(a);
                segments.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// True when [p1,p2] lies within [i1,i2], ends included, whatever the order of each pair.
        /// </summary>
        private bool PointsInInterval(double i1, double i2, double p1, double p2)
        {
            var pmin = p1 < p2 ? p1 : p2;
            var pmax = p1 > p2 ? p1 : p2;
            var imin = i1 < i2 ? i1 : i2;
            var imax = i1 > i2 ? i1 : i2;
            return pmin >= imin && pmax <= imax;
        }

        /// <summary>
        /// Only handles all four points on one vertical or one horizontal line. Exact comparison
        /// holds because base and edge points come from the same corner coordinates, and arc points
        /// never match.
        /// </summary>
        private bool ArrowOnSegment(Point sg1, Point sg2, Point b1, Point b2)
        {
            if (b1.X == b2.X && b1.X == sg1.X && b1.X == sg2.X)
            {
                return PointsInInterval(sg1.Y, sg2.Y, b1.Y, b2.Y);
            }
            else if (b1.Y == b2.Y && b1.Y == sg1.Y && b1.Y == sg2.Y)
            {
                return PointsInInterval(sg1.X, sg2.X, b1.X, b2.X);
            }
            return false;
        }

        /// <summary>
        /// Inclusive bounding box of the base. For an edge arrow it collapses to a line, so only
        /// outline points on the base are hit. For a corner arrow it is a square of side
        /// arrowSlide, which takes out the corner arc points inside it.
        /// </summary>
        private bool CoveredByArrow(Point sg, Point b1, Point b2)
        {
            var xb1 = b1.X < b2.X ? b1.X : b2.X;
            var xb2 = b1.X > b2.X ? b1.X : b2.X;
            var yb1 = b1.Y < b2.Y ? b1.Y : b2.Y;
            var yb2 = b1.Y > b2.Y ? b1.Y : b2.Y;
            if (xb1 <= sg.X && xb2 >= sg.X && yb1 <= sg.Y && yb2 >= sg.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first outline point covered by the base, or the first segment holding the whole
        /// base, is replaced by the three arrow points in argument order; that segment's end point
        /// follows them. Later covered points are dropped.
        /// </summary>
        private void Convert(PathFigure pfg, Point arrowSg1, Point arrowSg2, Point arrowSg3)
        {
            bool arrowConverted = false;
            for (var i = 0; i < segments.Count; i++)
            {
                if (CoveredByArrow(segments[i], arrowSg1, arrowSg3) || (i > 0 && !arrowConverted && ArrowOnSegment(segments[i - 1], segments[i], arrowSg1, arrowSg3)))
                {
                    if (!arrowConverted)
                    {
                        // include arrow segements
                        AddSegment(pfg, arrowSg1);
                        AddSegment(pfg, arrowSg2);
                        AddSegment(pfg, arrowSg3);
                        arrowConverted = true;
                        // A base inside the segment leaves the segment's end point in the outline.
                        if (!CoveredByArrow(segments[i], arrowSg1, arrowSg3))
                            AddSegment(pfg, segments[i]);
                    }
                }
                else
                {
                    // add every not overlaying segment
                    AddSegment(pfg, segments[i]);
                }
            }
            Close(pfg);
        }

        private void AddSegment(PathFigure pfg, Point pt)
        {
            // The first point added becomes the figure's start; every later one becomes a line
            // segment.
            if (IsEmpty)
            {
                IsEmpty = false;
                pfg.StartPoint = pt;
            }
            else
            {
                pfg.Segments.Add(new LineSegment(pt, true));
            }
        }

        private void Close(PathFigure pfg)
        {
            // Closes the outline with an explicit line back to the start point; IsClosed stays
            // false.
            pfg.Segments.Add(new LineSegment(pfg.StartPoint, true));
        }

        private PathFigure CreateBalloon()
        {
            var f = new PathFigure();
            IsEmpty = true;
            var arrowSg1 = Peek;
            var arrowSg2 = Peek;
            // Length of the arrow base along the rectangle; ArrowHeight 10 gives about 7.52.
            var arrowSlide = Prop.ArrowHeight / 1.33;
            // A peek inside or on the rectangle matches no branch below, so the figure receives no
            // points.
            var ptr = GetPositionToBalloonRect(Peek);
            if (ptr == PosToRect.LTop || ptr == PosToRect.RTop)
            {
                // The base starts at the peek's x, kept on the straight part of the side so that it
                // never lies on a rounded corner, and runs toward the middle of the side.
                arrowSg1.X = Math.Min(Math.Max(Peek.X, UpperLeft.X + RectangleRadius), BottomRight.X - RectangleRadius);
                arrowSg1.Y = UpperLeft.Y;
                arrowSg2.X = arrowSg1.X + (ptr == PosToRect.LTop ? arrowSlide : -arrowSlide);
                arrowSg2.Y = UpperLeft.Y;
                // convert these 3 points: the arrow's segment's points
                if (ptr == PosToRect.LTop)
                {
                    // Walking the top edge left to right reaches the base's first point first,
                    // so it is passed first.
                    Convert(f, arrowSg1, Peek, arrowSg2);
                }
                else
                {
                    Convert(f, arrowSg2, Peek, arrowSg1);
                }
            }
            else if (ptr == PosToRect.TRight || ptr == PosToRect.BRight)
            {
                arrowSg1.Y = Math.Min(Math.Max(Peek.Y, UpperLeft.Y + RectangleRadius), BottomRight.Y - RectangleRadius);
                arrowSg1.X = BottomRight.X;
                arrowSg2.Y = arrowSg1.Y + (ptr == PosToRect.TRight ? arrowSlide : -arrowSlide);
                arrowSg2.X = BottomRight.X;
                // convert these 3 points: the arrow's segment's points
                if (ptr == PosToRect.TRight)
                {
                    Convert(f, arrowSg1, Peek, arrowSg2);
                }
                else
                {
                    Convert(f, arrowSg2, Peek, arrowSg1);
                }
            }
            else if (ptr == PosToRect.LBottom || ptr == PosToRect.RBottom)
            {
                arrowSg1.X = Math.Min(Math.Max(Peek.X, UpperLeft.X + RectangleRadius), BottomRight.X - RectangleRadius);
                arrowSg1.Y = BottomRight.Y;
                arrowSg2.X = arrowSg1.X + (ptr == PosToRect.LBottom ? arrowSlide : -arrowSlide);
                arrowSg2.Y = BottomRight.Y;
                // convert these 3 points: the arrow's segment's points
                if (ptr == PosToRect.LBottom)
                {
                    Convert(f, arrowSg2, Peek, arrowSg1);
                }
                else
                {
                    Convert(f, arrowSg1, Peek, arrowSg2);
                }
            }
            else if (ptr == PosToRect.TLeft || ptr == PosToRect.BLeft)
            {
                arrowSg1.Y = Math.Min(Math.Max(Peek.Y, UpperLeft.Y + RectangleRadius), BottomRight.Y - RectangleRadius);
                arrowSg1.X = UpperLeft.X;
                arrowSg2.Y = arrowSg1.Y + (ptr == PosToRect.TLeft ? arrowSlide : -arrowSlide);
                arrowSg2.X = UpperLeft.X;
                // convert these 3 points: the arrow's segment's points
                if (ptr == PosToRect.BLeft)
                {
                    Convert(f, arrowSg1, Peek, arrowSg2);
                }
                else
                {
                    Convert(f, arrowSg2, Peek, arrowSg1);
                }
            }
            else if (ptr == PosToRect.OutsideLT)
            {
                // Corner arrow: the base cuts the corner, with one point on each side arrowSlide
                // from the corner.
                arrowSg1.Y = UpperLeft.Y;
                arrowSg1.X = UpperLeft.X + arrowSlide;
                arrowSg2.Y = UpperLeft.Y + arrowSlide;
                arrowSg2.X = UpperLeft.X;
                // convert these 3 points: the arrow's segment's points
                Convert(f, arrowSg2, Peek, arrowSg1);
            }
            else if (ptr == PosToRect.OutsideRT)
            {
                arrowSg1.Y = UpperLeft.Y;
                arrowSg1.X = BottomRight.X - arrowSlide;
                arrowSg2.Y = UpperLeft.Y + arrowSlide;
                arrowSg2.X = BottomRight.X;
                // convert these 3 points: the arrow's segment's points
                Convert(f, arrowSg1, Peek, arrowSg2);
            }
            else if (ptr == PosToRect.OutsideRB)
            {
                arrowSg1.Y = BottomRight.Y;
                arrowSg1.X = BottomRight.X - arrowSlide;
                arrowSg2.Y = BottomRight.Y - arrowSlide;
                arrowSg2.X = BottomRight.X;
                // convert these 3 points: the arrow's segment's points
                Convert(f, arrowSg2, Peek, arrowSg1);
            }
            else if (ptr == PosToRect.OutsideLB)
            {
                arrowSg1.Y = BottomRight.Y;
                arrowSg1.X = UpperLeft.X + arrowSlide;
                arrowSg2.Y = BottomRight.Y - arrowSlide;
                arrowSg2.X = UpperLeft.X;
                // convert these 3 points: the arrow's segment's points
                Convert(f, arrowSg1, Peek, arrowSg2);
            }

            return f;
        }
    }
}
