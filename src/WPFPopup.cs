/*
 * Shows a popup balloon. Callers place icons, images, labels, rich text, separators and a browser
 * at pixel rectangles on the ControlParent canvas. Each addition widens a union bounding rectangle
 * and sets a dirty flag. When the popup opens, its window is reordered with SetWindowPos, the
 * balloon outline (an arrow path or a rounded rectangle) is drawn around the content, and a 200 ms
 * fade-in runs. SetPosition and SetDPI mark the content changed and redraw it. Mouse events on the
 * popup are copied into WPFMouseEventArg objects and raised again through this control's events.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace ElneTo
{
    public partial class WPFPopup : UserControl
    {
        /// <summary>
        /// Special hWndInsertAfter values for SetWindowPos. Of these, only HWND_NOTOPMOST is passed
        /// in this class.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        static readonly IntPtr HWND_TOP = new IntPtr(0);
        static readonly IntPtr HWND_BOTTOM = new IntPtr(1);

        /// <summary>
        /// SetWindowPos flag bits, combined with OR. Only NOMOVE, NOSIZE and NOACTIVATE are used,
        /// so reordering a window never moves it, resizes it or steals focus.
        /// </summary>
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOZORDER = 0x0004;
        const uint SWP_NOREDRAW = 0x0008;
        const uint SWP_NOACTIVATE = 0x0010;
        const uint SWP_FRAMECHANGED = 0x0020;
        const uint SWP_SHOWWINDOW = 0x0040;
        const uint SWP_HIDEWINDOW = 0x0080;
        const uint SWP_NOCOPYBITS = 0x0100;
        const uint SWP_NOOWNERZORDER = 0x0200;
        const uint SWP_NOSENDCHANGING = 0x0400;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler<int> WPFPopupAnimationCompleted = (a, b) => { };
        public event EventHandler<int> WPFPopupClosed = (a, b) => { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseClick = (a, b) => { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseUp = (a, b) => { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseMove = (a, b) => { };
        public event EventHandler<WPFMouseEventArg> WPFPopupOnMouseLeave = (a, b) => { };
        public bool DrawShadow { get; set; }
        public double ContentMargin { get; set; }
        public double FrameThickness { get; set; }
        public Color FrameColor { get; set; }
        public Color BackgroundColor { get; set; }
        public BalloonProperties Prop { get; set; }

        /// <summary>
        /// Ratio of the DPI passed to SetDPI to 96. It scales the sizes given to SetContentSize and
        /// the sizes GetWidth and GetHeight report while the popup is open.
        /// </summary>
        private double dpiScale = 1.0;
        public Point Position = new Point(0, 0);

        /// <summary>
        /// The screen point the balloon arrow aims at. It is stored in the raw coordinates given to
        /// SetPosition, not divided by the DPI scale.
        /// </summary>
        private Point BalloonPeek = new Point(0, 0);
        private IntPtr placeBehindHWND;
        private IntPtr placeInFrontOfHWND;
        private IntPtr parentHWND;
        /// <summary>
        /// Union of every added item's rectangle. Rect.Empty means nothing has been added, which
        /// HasControls checks.
        /// </summary>
        private Rect contentBounds = Rect.Empty;
        /// <summary>
        /// Dirty flag. DrawBalloon does nothing unless it is set, and clears it after a full
        /// redraw.
        /// </summary>
        private bool contentchanged;
        /// <summary>
        /// Size last given to SetContentSize. CalcContentBounds grows it to the widest and tallest
        /// single rectangle, not to the union. GetWidth and GetHeight return it while the popup is
        /// closed.
        /// </summary>
        private Size settingSize;
        private CEFSharpBrowser browser;

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// The control starts collapsed and is not shown until Show opens the popup, which raises
        /// Opened and draws the balloon.
        /// </summary>
        public WPFPopup()
        {
            InitializeComponent();
            Visibility = Visibility.Collapsed;
            this.MyPopup.Opened += MyPopup_Opened;
            this.MyPopup.Closed += MyPopup_Closed;
            this.MyPopup.PreviewMouseDown += MyPopup_PreviewMouseDown;
            this.MyPopup.PreviewMouseUp += MyPopup_PreviewMouseUp;
            this.MyPopup.PreviewMouseMove += MyPopup_PreviewMouseMove;
            this.MyPopup.MouseLeave += MyPopup_MouseLeave;
            this.DrawShadow = false;
            this.ContentMargin = 4;
            this.FrameThickness = 1;
            FrameColor = Color.FromArgb(200, 0, 0, 0);
            BackgroundColor = Color.FromArgb(200, 100, 100, 100);
            Prop = new BalloonProperties();
        }

        /// <summary>
        /// Button events also record a double click. ClickCount must be exactly 2, so a triple
        /// click reports false.
        /// </summary>
        private void FillMouseEventArg(WPFMouseEventArg arg, MouseButtonEventArgs e)
        {
            FillMouseEventArg(arg, e as MouseEventArgs);
            arg.doubleclick = (e.ClickCount == 2);
        }
        private void FillMouseEventArg(WPFMouseEventArg arg, MouseEventArgs e)
        {
            arg.left = e.LeftButton == MouseButtonState.Pressed;
            arg.right = e.RightButton == MouseButtonState.Pressed;
            arg.middle = e.MiddleButton == MouseButtonState.Pressed;
            arg.ctrlKey = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            arg.shiftKey = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            arg.altKey = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            arg.timestamp = e.Timestamp;
            // GetPosition(null) gives the point relative to the root of the popup's own visual
            // tree, not the screen.
            arg.x = e.GetPosition(null).X;
            arg.y = e.GetPosition(null).Y;
        }


        void MyPopup_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            WPFMouseEventArg arg = new WPFMouseEventArg();
            FillMouseEventArg(arg, e);
            // Dispatcher.Invoke runs the subscribers synchronously on this control's dispatcher
            // thread before the preview handler returns.
            Dispatcher.Invoke((Action<WPFMouseEventArg>)(param => {
                WPFPopupOnMouseMove(this, param);
            }), arg);
        }

        void MyPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            WPFMouseEventArg arg = new WPFMouseEventArg();
            FillMouseEventArg(arg, e);
            Dispatcher.Invoke((Action<WPFMouseEventArg>)(param => {
                WPFPopupOnMouseLeave(this, param);
            }), arg);
        }
        void MyPopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WPFMouseEventArg arg = new WPFMouseEventArg();
            FillMouseEventArg(arg, e);
            Dispatcher.Invoke((Action<WPFMouseEventArg>)(param => {
                WPFPopupOnMouseClick(this, param);
            }), arg);
        }

        void MyPopup_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            WPFMouseEventArg arg = new WPFMouseEventArg();
            FillMouseEventArg(arg, e);
            Dispatcher.Invoke((Action<WPFMouseEventArg>)(param => {
                WPFPopupOnMouseUp(this, param);
            }), arg);
        }


        /// <summary>
        /// Runs each time the popup opens. It fixes the window order, draws the balloon, then fades
        /// it in.
        /// </summary>
        void MyPopup_Opened(object sender, EventArgs e)
        {
            if (sender != MyPopup)
                return;
            var source = (HwndSource)PresentationSource.FromVisual(MyPopup.Child);
            // The first call clears the topmost state of the popup's own window. The second call
            // moves the window stored by PlaceBehind so it sits directly below the popup in
            // z-order.
            SetWindowPos(source.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
            SetWindowPos(placeBehindHWND, source.Handle, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
            DrawBalloon();
            Storyboard sb = new Storyboard();
            // Opacity goes from 0 to 1 over 200 ms. Sb_Completed then raises
            // WPFPopupAnimationCompleted.
            DoubleAnimation a = new DoubleAnimation(0, 1, new Duration(new TimeSpan(0, 0, 0, 0, 200)));
            Storyboard.SetTargetName(a, "boundsParent");
            Storyboard.SetTargetProperty(a, new PropertyPath(OpacityProperty));
            sb.Children.Add(a);
            sb.Completed += Sb_Completed;
            boundsParent.BeginStoryboard(sb);
        }

        /// <summary>
        /// Returns early unless the content is dirty, the popup is open and at least one item
        /// exists. Otherwise it sizes the layout, builds the outline geometry, then styles and
        /// re-lays the visuals.
        /// </summary>
        private void DrawBalloon()
        {
            if (!contentchanged)
                return;
            if (!MyPopup.IsOpen || !HasControls())
                return;
            CalcBalloonSize();
            balloonShadow.Visibility = DrawShadow ? Visibility.Visible : Visibility.Collapsed;
            // The outline encloses the content plus the margin on each side. For example, 100x50
            // content with a margin of 4 gives a 108x58 outline.
            double w = ControlParent.Width + 2 * ContentMargin;
            double h = ControlParent.Height + 2 * ContentMargin;
            // An arrow taller than 1 gets a path toward BalloonPeek. The peek is first converted
            // from screen coordinates into boundsParent coordinates so the path can be built in
            // local space.
            if (Prop.ArrowHeight > 1)
            {
                Point arrowSize = new Point(Prop.ArrowHeight, Prop.ArrowHeight);
                ArrowGeometry g = new ArrowGeometry(Prop);
                Point p = boundsParent.PointFromScreen(BalloonPeek);
                PathGeometry path = g.GetPath(p, arrowSize, w, h);
                balloon.Data = path;
                if (DrawShadow)
                    balloonShadow.Data = path;
            }
            else
            {
                // The rectangle is offset by ArrowHeight so it sits in the same border
                // CalcBalloonSize reserves on every side of boundsParent.
                var g = new RectangleGeometry(new Rect(Prop.ArrowHeight, Prop.ArrowHeight, w, h), Prop.RectangleRadius, Prop.RectangleRadius);
                balloon.Data = g;
                if (DrawShadow)
                    balloonShadow.Data = g;

            }
            Canvas.SetLeft(balloon, 0);
            Canvas.SetTop(balloon, 0);
            balloon.StrokeThickness = FrameThickness;
            balloon.Stroke = new SolidColorBrush(FrameColor);
            balloon.Fill = new SolidColorBrush(BackgroundColor);
            if (DrawShadow)
            {
                balloonShadow.Fill = new SolidColorBrush(Colors.Black);
                balloonShadow.StrokeThickness = FrameThickness;
                balloonShadow.Stroke = new SolidColorBrush(Colors.Black);
                balloonShadow.Opacity = 0.5;
                // The shadow is the same shape shifted 6 right and 6 down at half opacity. This is
                // why boundsParent is enlarged by 6 below, so the shadow is not clipped. The
                // enlargement does not accumulate, because CalcBalloonSize resets the width and
                // height first.
                balloonShadow.RenderTransform = new MatrixTransform(1, 0, 0, 1, 6, 6);
            }
            ControlParent.Background = Brushes.Transparent;
            MyPopup.Focusable = false;
            // Measure and Arrange are called directly so the new sizes apply at once rather than
            // on the next layout pass.
            boundsParent.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            boundsParent.Arrange(new Rect(boundsParent.DesiredSize));
            if (DrawShadow)
            {
                boundsParent.Width += 6;
                boundsParent.Height += 6;
            }
            contentchanged = false;
        }

        /// <summary>
        /// Popup offsets are in device-independent units, so x and y are divided by the scale at
        /// the screen origin. At 144 DPI, x = 300 becomes an offset of 200. The horizontal factor
        /// is also used for y. The DPI at the target point is then rounded to an integer: a scale
        /// of 1.5 gives 1.5 × 96 + 0.5 = 144.5, which truncates to 144.
        /// </summary>
        public void SetPosition(double x, double y)
        {
            Position.X = x;
            Position.Y = y;
            double dpi = Utils.GetDPIFromPoint(new Point(0, 0));
            double dpiScaleX = dpi / 96;
            BalloonPeek.X = x;
            BalloonPeek.Y = y;
            MyPopup.HorizontalOffset = x / dpiScaleX;
            MyPopup.VerticalOffset = y / dpiScaleX;
            double dpiOfPoint = Utils.GetDPIFromPoint(Position) / 96;
            contentchanged = true;
            SetDPI((int)(dpiOfPoint * 96 + 0.5));
        }
        /// <summary>
        /// Sizes ControlParent to the content bounds and shifts every child so the bounds start at
        /// 0,0. With bounds starting at (10,20), a child at (15,20) moves to (5,0). boundsParent
        /// then adds margin plus arrow height on both sides: 100 wide content with a margin of 4
        /// and an arrow of 10 gives 128.
        /// </summary>
        private void CalcBalloonSize()
        {
            if (!HasControls())
                return;
            ControlParent.Width = contentBounds.Width;
            ControlParent.Height = contentBounds.Height;
            foreach (UIElement ctrl in ControlParent.Children)
            {
                double newleft = Canvas.GetLeft(ctrl) - contentBounds.Left;
                double newtop = Canvas.GetTop(ctrl) - contentBounds.Top;
                Canvas.SetLeft(ctrl, newleft);
                Canvas.SetTop(ctrl, newtop);
            }
            // The children now start at 0,0, so a later redraw shifts them no further.
            contentBounds.Location = new Point(0, 0);
            boundsParent.Width = ControlParent.Width + 2 * (ContentMargin + Prop.ArrowHeight);
            boundsParent.Height = ControlParent.Height + 2 * (ContentMargin + Prop.ArrowHeight);
            Canvas.SetLeft(ControlParent, ContentMargin + Prop.ArrowHeight);
            Canvas.SetTop(ControlParent, ContentMargin + Prop.ArrowHeight);
            boundsParent.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            boundsParent.Arrange(new Rect(boundsParent.DesiredSize));

        }
        /// <summary>
        /// Setting IsOpen raises Opened, which performs the drawing.
        /// </summary>
        public void Show()
        {
            Visibility = Visibility.Visible;
            MyPopup.IsOpen = true;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            MyPopup.IsOpen = false;
        }
        /// <summary>
        /// ControlParent is scaled by dpiScale, but settingSize and the bounds keep the unscaled
        /// size. The popup is measured with settingSize before it is updated.
        /// </summary>
        public void SetContentSize(double width, double height)
        {
            ControlParent.Width = width * dpiScale;
            ControlParent.Height = height * dpiScale;
            MyPopup.Measure(settingSize);
            settingSize.Width = width;
            settingSize.Height = height;

            CalcContentBounds(0, 0, width, height);
        }

        /// <summary>
        /// Takes left, top, right and bottom edges. The first rectangle replaces the empty bounds
        /// and later ones are unioned in. Rectangles (0,0)-(50,20) and (40,0)-(90,20) give a union
        /// 90 wide, but settingSize only grows to 50.
        /// </summary>
        void CalcContentBounds(double l, double t, double r, double b)
        {
            Rect newbound = new Rect(l, t, r - l, b - t);
            if (contentBounds.IsEmpty)
            {
                contentBounds = newbound;
            }
            else
            {
                contentBounds.Union(newbound);
            }
            if (r - l > settingSize.Width)
                settingSize.Width = r - l;
            if (b - t > settingSize.Height)
                settingSize.Height = b - t;
            contentchanged = true;
        }

        bool HasControls()
        {
            return !contentBounds.IsEmpty;
        }

        /// <summary>
        /// While the popup is open, this returns the union height scaled by dpiScale. While it is
        /// closed, it returns the unscaled settingSize.
        /// </summary>
        public double GetHeight()
        {
            if (MyPopup.IsOpen)
                return contentBounds.Height * dpiScale;
            return settingSize.Height;
        }

        public double GetWidth()
        {
            if (MyPopup.IsOpen)
                return contentBounds.Width * dpiScale;
            return settingSize.Width; 
        }

        /// <summary>
        /// Color is a struct, so a copy is changed and stored back. ScA runs from 0 to 1. The new
        /// alpha only affects the balloon fill, and only the next time DrawBalloon runs.
        /// </summary>
        public void SetGlobalAlpha(double value)
        {
            Color draw = BackgroundColor;
            draw.ScA = (float)value;
            BackgroundColor = draw;
            contentchanged = true;
        }

        public double GetGlobalAlpha()
        {
            return BackgroundColor.ScA;
        }
        public void PlaceInFrontOf(IntPtr hwnd)
        {
            placeInFrontOfHWND = hwnd;
        }
        /// <summary>
        /// The stored handle is the window that Opened moves directly below the popup.
        /// </summary>
        public void PlaceBehind(IntPtr hwnd)
        {
            placeBehindHWND = hwnd;
        }
        public void SetParent(IntPtr hwnd)
        {
            parentHWND = hwnd;
        }
        public double GetXScaleFactor()
        {
            return dpiScale;
        }

        /// <summary>
        /// Emptying the bounds makes HasControls false, so DrawBalloon skips drawing until
        /// something is added again.
        /// </summary>
        public void RemoveAllItems()
        {
            contentBounds = Rect.Empty;
            ControlParent.Children.Clear();
            contentchanged = true;
        }

        /// <summary>
        /// The icon is placed at 0,0 and measured against settingSize without being arranged. Its
        /// desired size is then added to the bounds.
        /// </summary>
        public void SetBackgroundImage(IntPtr hIco)
        {
            var icon = new PopupIcon(hIco);
            icon.Measure(settingSize);
            ControlParent.Children.Add(icon);
            Canvas.SetLeft(icon, 0);
            Canvas.SetTop(icon, 0);
            CalcContentBounds(0, 0, icon.DesiredSize.Width, icon.DesiredSize.Height);
        }
        /// <summary>
        /// Measure and Arrange run before the control joins the canvas, so ActualWidth and
        /// ActualHeight are set when the bounds are updated. The bounds therefore use the arranged
        /// size, which can differ from the requested rectangle. For a ContentControl, overload
        /// resolution picks this more specific overload.
        /// </summary>
        void AddControl(int l, int t, int r, int b, ContentControl ctrl)
        {
            ctrl.Width = r - l;
            ctrl.Height = b - t;
            ctrl.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            ctrl.Arrange(new Rect(ctrl.DesiredSize));
            ControlParent.Children.Add(ctrl);
            Canvas.SetLeft(ctrl, l);
            Canvas.SetTop(ctrl, t);
            CalcContentBounds(l, t, l + ctrl.ActualWidth, t + ctrl.ActualHeight);
        }
        void AddControl(int l, int t, int r, int b, FrameworkElement ctrl)
        {
            ctrl.Width = r - l;
            ctrl.Height = b - t;
            ctrl.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            ctrl.Arrange(new Rect(ctrl.DesiredSize));
            ControlParent.Children.Add(ctrl);
            Canvas.SetLeft(ctrl, l);
            Canvas.SetTop(ctrl, t);
            CalcContentBounds(l, t, l + ctrl.ActualWidth, t + ctrl.ActualHeight);
        }
        public void AddIcon(int l, int t, int r, int b, IntPtr hIco)
        {
            var icon = new PopupIcon(hIco);
            AddControl(l, t, r, b, icon);
        }
        public void AddImage(int l, int t, int r, int b, IntPtr hBitmap)
        {
            var img = new PopupImage(hBitmap);
            AddControl(l, t, r, b, img);
        }
        public void AddLabel(int l, int t, int r, int b, ISimpleText txt)
        {
            PopupLabel ctrl = new PopupLabel(txt);
            AddControl(l, t, r, b, ctrl);
        }
        /// <summary>
        /// The caller's list is cleared, then filled with labels in canvas child order.
        /// </summary>
        public void GetLabels(List<PopupLabel> labels)
        {
            labels.Clear();
            foreach (UIElement ctrl in ControlParent.Children)
            {
                if (ctrl is PopupLabel label)
                {
                    labels.Add(label);
                }
            }
        }
        /// <summary>
        /// The parameters take the content first, then the edges. The rectangle grows by 12 in
        /// width and 6 in height, so (0,0,100,40) becomes 112x46.
        /// </summary>
        public void AddRTextBox(IRichText rText, int l, int t, int r, int b)
        {
            var ctrl = new PopupRTextBox();
            ctrl.SetContent(rText);
            AddControl(l, t, r + 12, b + 6, ctrl);
        }

        /// <summary>
        /// The caller's list is cleared, then filled with the canvas children that are RTextBox
        /// instances.
        /// </summary>
        public void GetRTextBoxes(List<RTextBox> rTextBoxes)
        {
            rTextBoxes.Clear();
            foreach (UIElement ctrl in ControlParent.Children)
            {
                if (ctrl is RTextBox rTextBox)
                {
                    rTextBoxes.Add(rTextBox);
                }
            }
        }
        public void AddSeparator(int l, int t, int r, int b, int red, int green, int blue)
        {
            var ctrl = new PopupSeparator(red, green, blue);
            AddControl(l, t, r, b, ctrl);
        }
        /// <summary>
        /// Unlike AddControl, the browser is neither measured nor arranged, and the requested
        /// rectangle goes into the bounds unchanged.
        /// </summary>
        public void AddBrowser(CEFSharpBrowser browser_, int l, int t, int r, int b)
        {
            this.browser = browser_;
            browser.Width = r - l;
            browser.Height = b - t;
            browser.SetSize(r - l, b - t);
            ControlParent.Children.Add(browser);
            Canvas.SetLeft(browser, l);
            Canvas.SetTop(browser, t);
            browser.Visibility = Visibility.Visible;
            browser.Focusable = true;
            CalcContentBounds(l, t, r, b);
        }

        /// <summary>
        /// WPF already scales content for the DPI at the screen origin, so the layout transform
        /// applies only the ratio between that DPI and newDPI. For example, newDPI 144 at a 96 DPI
        /// origin gives a scale of 1.5. A ratio within 1e-6 of 1 removes the transform. If the
        /// popup is closed, DrawBalloon returns early but the flag stays set, so the next Opened
        /// redraws.
        /// </summary>
        public void SetDPI(int newDPI)
        {
            dpiScale = newDPI / 96.0;
            double dpi = Utils.GetDPIFromPoint(new Point(0, 0));
            double dpiscaling = newDPI / dpi;
            if (Math.Abs(dpiscaling - 1) > 1e-6)
                boundsParent.LayoutTransform = new ScaleTransform(dpiscaling, dpiscaling);
            else
                boundsParent.LayoutTransform = null;
            contentchanged = true;
            if (HasControls())
                DrawBalloon();
        }



        /// <summary>
        /// Raised with 0 once the fade-in from Opened finishes.
        /// </summary>
        private void Sb_Completed(object sender, EventArgs e)
        {
            WPFPopupAnimationCompleted(this, 0);
        }

        /// <summary>
        /// Raised with 0 whenever the popup closes, including through Hide.
        /// </summary>
        private void MyPopup_Closed(object sender, EventArgs e)
        {
            WPFPopupClosed(this, 0);
        }
    }
}
