/*
 * Hosts a CEFSharpBrowser control inside a WPF Popup framed by a path drawn from a list of border
 * points, and can grow the popup and frame vertically with an animation. TooltipRect places and
 * sizes the popup, converting its position by the DPI at its center. ContentRect and
 * FrameThickness set the browser's margins. LinkBrowser must run before those setters, since they
 * skip a null browser and nothing applies their values later. On opening, the popup window leaves
 * the topmost band and a stored window is put behind it, and mouse input on the popup is
 * repackaged as WPFMouseEventArg and raised through public events.
 */
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ElneTo
{
    public partial class TooltipPopup : UserControl
    {
        /// <summary>
        /// One vertex of the frame outline. IsArcEnd makes DrawBorder reach it with a corner arc
        /// instead of a straight line, and MovesOnExtension marks it to shift down by
        /// VerticalGrowth in AnimateExtension.
        /// </summary>
        public class BorderPoint
        {
            public Point Position { get; set; }
            public bool IsArcEnd { get; set; }
            public bool MovesOnExtension { get; set; }
        }

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check when
        /// nothing subscribes. The int argument is always 0.
        /// </summary>
        public event EventHandler<int>              WPFPopupAnimationCompleted = delegate { };
        public event EventHandler<int>              WPFPopupClosed = delegate { };

        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseClick = delegate { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseUp = delegate { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseMove = delegate { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseLeave = delegate { };

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOREDRAW = 0x0008;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private const uint SWP_HIDEWINDOW = 0x0080;
        private const uint SWP_NOCOPYBITS = 0x0100;
        private const uint SWP_NOOWNERZORDER = 0x0200;
        private const uint SWP_NOSENDCHANGING = 0x0400;

        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);

        private IntPtr placeBehindHWND = IntPtr.Zero;
        private IntPtr placeInFrontOfHWND = IntPtr.Zero;
        private IntPtr parentHWND = IntPtr.Zero;
        private int _frameThickness;
        private int _cornerRadius;

        private List<BorderPoint> _borderPoints = new List<BorderPoint>();

        private Rect _tooltipRect;
        private Rect _contentRect;

        /// <summary>
        /// Ratio of the monitor DPI at the tooltip's center to 96. The TooltipRect setter sets it,
        /// and Sb_Completed reuses it for the vertical offset.
        /// </summary>
        private double dpiScale = 1.0;

        private CEFSharpBrowser browser = null;

        /// <summary>
        /// The control starts collapsed until Show makes it visible and opens the popup.
        /// </summary>
        public TooltipPopup()
        {
            InitializeComponent();

            Visibility = Visibility.Collapsed;

            PopupBase.Opened += PopupBase_Opened;
            PopupBase.Closed += PopupBase_Closed;
            PopupBase.MouseEnter += PopupBase_MouseEnter;
            PopupBase.PreviewMouseDown += PopupBase_PreviewMouseDown;
            PopupBase.PreviewMouseUp += PopupBase_PreviewMouseUp;
            PopupBase.PreviewMouseMove += PopupBase_PreviewMouseMove;
            PopupBase.MouseLeave += PopupBase_MouseLeave;
        }

        private void PopupBase_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Reads the control's Visibility, which Show and Hide keep in step with PopupBase.IsOpen.
        /// </summary>
        public bool PopupIsVisible()
        {
            return Visibility == Visibility.Visible;
        }

        public void SetFrameColor(int red, int green, int blue, int alpha)
        {
            FrameColor = Color.FromArgb((byte)alpha, (byte)red, (byte)green, (byte)blue);
        }

        public void SetBackgroundColor(int red, int green, int blue, int alpha)
        {
            BackgroundColor = Color.FromArgb((byte)alpha, (byte)red, (byte)green, (byte)blue);
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            PopupBase.IsOpen = true;
        }

        public void Hide()
        {
            PopupBase.IsOpen = false;
            Visibility = Visibility.Collapsed;
        }

        public Color FrameColor { get; set; }
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// The browser's corner radius is the frame radius minus half the thickness, floored at
        /// zero. Radius 8 with thickness 4 gives 6, and radius 1 with thickness 4 gives 0.
        /// FrameThickness computes the same value, so the two can be set in either order.
        /// </summary>
        public int CornerRadius
        {
            get => _cornerRadius;
            set
            {
                _cornerRadius = value;
                browser?.SetCornerRadius(Math.Max(0.0f, value - FrameThickness / 2.0f));
            }
        }

        /// <summary>
        /// Sets an even browser margin equal to the thickness, replacing any margin set from
        /// ContentRect or TooltipRect. Whichever setter runs last decides the margin.
        /// </summary>
        public int FrameThickness
        {
            get => _frameThickness;
            set
            {
                _frameThickness = value;
                if (browser != null)
                {
                    browser.SetCornerRadius(Math.Max(0.0f, CornerRadius - value / 2.0f));
                    browser.Margin = new Thickness(value, value, value, value);
                }
            }
        }

        /// <summary>
        /// The offsets are divided by dpiScale, while width and height are used as given. With 144
        /// DPI at the center, dpiScale is 1.5, so X = 300 gives a HorizontalOffset of 200.
        /// </summary>
        public Rect TooltipRect
        {
            get => _tooltipRect;
            set
            {
                _tooltipRect = value;

                dpiScale = Utils.GetDPIFromPoint(new Point(TooltipRect.X + TooltipRect.Width / 2.0f, TooltipRect.Y + TooltipRect.Height / 2.0f)) / 96.0f;

                PopupBase.HorizontalOffset = value.X / dpiScale;
                PopupBase.VerticalOffset = value.Y / dpiScale;
                PopupBase.Width = value.Width;
                PopupBase.Height = value.Height;

                ControlParent.Width = value.Width;
                ControlParent.Height = value.Height;

                // The margins place the browser at ContentRect within the new size. In a 200-wide
                // tooltip, content at X 10 with width 170 leaves a right margin of 20.
                if (browser != null)
                    browser.Margin = new Thickness(ContentRect.X, ContentRect.Y,
                        value.Width - (ContentRect.X + ContentRect.Width),
                        value.Height - (ContentRect.Y + ContentRect.Height));
            }
        }

        public Rect ContentRect
        {
            get => _contentRect;
            set
            {
                _contentRect = value;
                if (browser != null)
                {
                    browser.Width = value.Width;
                    browser.Height = value.Height;
                    browser.Margin = new Thickness(value.X, value.Y, TooltipRect.Width - (value.X + value.Width),
                        TooltipRect.Height - (value.Y + value.Height));
                }
            }
        }

        /// <summary>
        /// Assigning a new list redraws at once only while the popup is visible, and otherwise
        /// PopupBase_Opened draws it. Changing the list in place does not redraw.
        /// </summary>
        public List<BorderPoint> BorderPoints
        {
            get => _borderPoints;
            set
            {
                _borderPoints = value;
                if (PopupIsVisible()) DrawBorder();
            }
        }

        /// <summary>
        /// Pixels added to the height by AnimateExtension. ExtendsUpwards also moves the top up by
        /// the same amount.
        /// </summary>
        public double VerticalGrowth { get; set; }

        public bool ExtendsUpwards { get; set; }

        /// <summary>
        /// Only the first browser is linked, and later calls are ignored. It starts at 100 by 100
        /// until ContentRect sizes it, and each size change goes to SetSize truncated to whole
        /// pixels.
        /// </summary>
        public void LinkBrowser(CEFSharpBrowser browser_)
        {
            if (browser == null)
            {
                browser = browser_;
                ControlParent.Children.Add(browser);
                browser.Visibility = Visibility.Visible;
                browser.Focusable = true;
                browser.SizeChanged += (sender, e) =>
                {
                    browser.SetSize((int)browser.ActualWidth, (int)browser.ActualHeight);
                };
                browser.Width = 100;
                browser.Height = 100;
            }
        }

        /// <summary>
        /// Starts at the last point and adds one segment per point in order, so the figure ends
        /// where it began. Segment i always belongs to BorderPoints[i], which AnimateExtension and
        /// Sb_Completed rely on. Each arc uses CornerRadius for both radii and runs clockwise as
        /// the small arc.
        /// </summary>
        private void DrawBorder()
        {
            if (BorderPoints.Count == 0) return;

            var pf = new PathFigure()
            {
                StartPoint = BorderPoints.Last().Position
            };

            foreach (var point in BorderPoints)
                if (point.IsArcEnd)
                {
                    ArcSegment arc = new ArcSegment(point.Position, new Size(CornerRadius, CornerRadius), 0, false, SweepDirection.Clockwise, true);
                    pf.Segments.Add(arc);
                }
                else
                {
                    var lineSegment = new LineSegment(point.Position, true);
                    pf.Segments.Add(lineSegment);
                }

            var pg = new PathGeometry();
            pg.Figures.Add(pf);
            BorderGeometry.Data = pg;
            BorderGeometry.Fill = new SolidColorBrush(BackgroundColor);
            BorderGeometry.Stroke = new SolidColorBrush(FrameColor);
            BorderGeometry.StrokeThickness = FrameThickness;
            BorderGeometry.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Needs a linked browser. Every animation uses FillBehavior.Stop, so each property drops
        /// back to its base value when the storyboard ends, and Sb_Completed then writes the final
        /// values directly.
        /// </summary>
        public void AnimateExtension(double animationDuration)
        {
            if (BorderPoints.Count == 0) return;

            // The browser height changes at once rather than animating, so the content reaches its
            // final size before the frame finishes growing. Like Sb_Completed, it grows from the
            // stored rect, so a second extension does not add up.
            browser.Height = ContentRect.Height + VerticalGrowth;

            var sb = new Storyboard();

            sb.Completed += Sb_Completed;
            var duration = TimeSpan.FromSeconds(animationDuration);

            DoubleAnimation anim = new DoubleAnimation() { FillBehavior = FillBehavior.Stop, Duration = duration, To = PopupBase.Height + VerticalGrowth };
            sb.Children.Add(anim);
            Storyboard.SetTarget(anim, PopupBase);
            Storyboard.SetTargetProperty(anim, new PropertyPath("Height"));

            DoubleAnimation anim2 = new DoubleAnimation() { FillBehavior = FillBehavior.Stop, Duration = duration, To = ControlParent.Height + VerticalGrowth };
            sb.Children.Add(anim2);
            Storyboard.SetTarget(anim2, ControlParent);
            Storyboard.SetTargetProperty(anim2, new PropertyPath("Height"));

            if (ExtendsUpwards)
            {
                // Moving the popup up by the amount the height grows keeps its bottom edge in
                // place.
                DoubleAnimation anim3 = new DoubleAnimation() { FillBehavior = FillBehavior.Stop, Duration = duration, To = PopupBase.VerticalOffset - VerticalGrowth };
                sb.Children.Add(anim3);
                Storyboard.SetTarget(anim3, PopupBase);
                Storyboard.SetTargetProperty(anim3, new PropertyPath(Popup.VerticalOffsetProperty));
            }

            for (int i = 0; i < BorderPoints.Count; ++i)
            {
                var point = BorderPoints[i];

                if (!point.MovesOnExtension) continue;

                // Points whose index has no segment in the drawn figure are skipped.
                if (((PathGeometry)BorderGeometry.Data).Figures.Count == 0) continue;
                if (((PathGeometry)BorderGeometry.Data).Figures[0].Segments.Count <= i) continue;
                var segment = ((PathGeometry)BorderGeometry.Data).Figures[0].Segments[i];

                if (!(segment is LineSegment || segment is ArcSegment)) continue;

                // The target is the stored point moved down by VerticalGrowth, not the segment's
                // current point, and X stays the same.
                PointAnimation pointAnimation = new PointAnimation()
                {
                    FillBehavior = FillBehavior.Stop,
                    Duration = duration,
                    To = new Point(point.Position.X, point.Position.Y + VerticalGrowth)
                };

                // The path goes from Data to Figures[0], then Segments[i], then the Point property
                // of the segment type found at index i.
                Storyboard.SetTargetProperty(pointAnimation, new PropertyPath($"(0).(1)[0].(2)[{i}].(3)", Path.DataProperty, PathGeometry.FiguresProperty, PathFigure.SegmentsProperty, segment.GetType() == typeof(LineSegment) ? LineSegment.PointProperty : ArcSegment.PointProperty));
                Storyboard.SetTarget(pointAnimation, BorderGeometry);

                sb.Children.Add(pointAnimation);
            }

            sb.Begin();
        }

        /// <summary>
        /// A double click is reported only when ClickCount is exactly 2, so a third click gives 3
        /// and false.
        /// </summary>
        private void FillMouseEventArg(WPFMouseEventArg arg, MouseButtonEventArgs e)
        {
            FillMouseEventArg(arg, e as MouseEventArgs);

            arg.doubleclick = (e.ClickCount == 2);
        }

        /// <summary>
        /// Modifiers come from the keyboard state when the event is handled, and either the left or
        /// right key counts. GetPosition(null) gives the position relative to the root element.
        /// </summary>
        private void FillMouseEventArg(WPFMouseEventArg arg, MouseEventArgs e)
        {
            arg.left = (e.LeftButton == MouseButtonState.Pressed);
            arg.right = (e.RightButton == MouseButtonState.Pressed);
            arg.middle = (e.MiddleButton == MouseButtonState.Pressed);
            arg.ctrlKey = Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl);
            arg.shiftKey = Keyboard.IsKeyDown(Key.LeftShift) ||
                Keyboard.IsKeyDown(Key.RightShift);
            arg.altKey = Keyboard.IsKeyDown(Key.LeftAlt) ||
                Keyboard.IsKeyDown(Key.RightAlt);
            arg.timestamp = e.Timestamp;
            arg.x = e.GetPosition(null).X;
            arg.y = e.GetPosition(null).Y;
        }

        /// <summary>
        /// Dispatcher.Invoke raises the event synchronously on the UI thread, so subscribers finish
        /// before this handler returns. The other three mouse handlers follow the same steps.
        /// </summary>
        private void PopupBase_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var action = new Action<WPFMouseEventArg>((param) => WPFPopupOnMouseMove(this, param));

            var args = new WPFMouseEventArg();
            FillMouseEventArg(args, e);

            Dispatcher.Invoke(action, args);
        }

        private void PopupBase_MouseLeave(object sender, MouseEventArgs e)
        {
            var action = new Action<WPFMouseEventArg>((param) => WPFPopupOnMouseLeave(this, param));

            var args = new WPFMouseEventArg();
            FillMouseEventArg(args, e);

            Dispatcher.Invoke(action, args);
        }

        private void PopupBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var action = new Action<WPFMouseEventArg>((param) => WPFPopupOnMouseClick(this, param));

            var args = new WPFMouseEventArg();
            FillMouseEventArg(args, e);

            Dispatcher.Invoke(action, args);
        }

        private void PopupBase_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var action = new Action<WPFMouseEventArg>((param) => WPFPopupOnMouseUp(this, param));

            var args = new WPFMouseEventArg();
            FillMouseEventArg(args, e);

            Dispatcher.Invoke(action, args);
        }

        /// <summary>
        /// Acts only for PopupBase. The popup's window is taken out of the topmost band, and then
        /// the window stored by PlaceBehind is inserted directly after it in z-order. The flags
        /// keep position, size and activation unchanged. The border is drawn here because the
        /// BorderPoints setter draws only while visible.
        /// </summary>
        private void PopupBase_Opened(object sender, EventArgs e)
        {
            if (sender != PopupBase)
                return;

            var hwndSource = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(PopupBase.Child);

            SetWindowPos(hwndSource.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE);
            SetWindowPos(placeBehindHWND, hwndSource.Handle, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE);

            DrawBorder();
        }

        public void PlaceInFrontOf(IntPtr hwnd)
        {
            placeInFrontOfHWND = hwnd;
        }

        public void PlaceBehind(IntPtr hwnd)
        {
            placeBehindHWND = hwnd;
        }

        public void SetParent(IntPtr hwnd)
        {
            parentHWND = hwnd;
        }

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
       int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Writes the final values after FillBehavior.Stop has reset the animated properties.
        /// Height comes from the stored TooltipRect, so with height 100 and growth 40 the result is
        /// 140 on every call. Each moving segment takes its Y from the stored BorderPoints plus the
        /// growth and keeps its current X.
        /// </summary>
        private void Sb_Completed(object sender, EventArgs e)
        {
            PopupBase.Height = _tooltipRect.Height + VerticalGrowth;
            ControlParent.Height = _tooltipRect.Height + VerticalGrowth;

            if (ExtendsUpwards)
            {
                // The offset is recomputed from the stored rect, not from the animated value.
                PopupBase.VerticalOffset = TooltipRect.Y / dpiScale - VerticalGrowth;
            }

            var figures = ((PathGeometry)BorderGeometry.Data).Figures;

            if (figures.Count > 0)
            {
                for (int i = 0; i < BorderPoints.Count; ++i)
                {
                    if (figures[0].Segments.Count <= i) break;
                    var segment = figures[0].Segments[i];
                    var oriPoint = BorderPoints[i];

                    if (!oriPoint.MovesOnExtension) continue;

                    if (!(segment is LineSegment || segment is ArcSegment)) continue;

                    if (segment is ArcSegment arc)
                    {
                        var tempPoint = arc.Point;
                        tempPoint.Y = oriPoint.Position.Y + VerticalGrowth;
                        arc.Point = tempPoint;
                    }
                    else if (segment is LineSegment line)
                    {
                        var tempPoint = line.Point;
                        tempPoint.Y = oriPoint.Position.Y + VerticalGrowth;
                        line.Point = tempPoint;
                    }
                }
            }

            WPFPopupAnimationCompleted(this, 0);
        }

        private void PopupBase_Closed(object sender, EventArgs e)
        {
            WPFPopupClosed(this, 0);
        }
    }
}
