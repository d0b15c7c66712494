using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CefSharp;

namespace ElneTo
{
    /// <summary>
    /// The embedded browser: a DG_ChromiumWebBrowser with every CEF handler of the library
    /// registered on it. The host reaches the handlers' events and settings from here.
    /// </summary>
    public class CEFSharpBrowser : Border
    {
        /// <summary>
        /// Filled by CefSharpDragHandler when the page starts a drag; a subscriber of
        /// BrowserDragEnter sets isDefaultHandled to cancel the browser's own drag.
        /// </summary>
        public class OnDragEnterArg : EventArgs
        {
            public int operationsMask;
            public string dragOutFile;
            public IList<string> dragInFiles;
            public string urlOfDraggedLink;
            public string fragmentHtml;
            public string fragmentText;
            public bool isDefaultHandled;
        }

        /// <summary>
        /// Zoom level change of one ZoomIn or ZoomOut shortcut.
        /// </summary>
        private const double ZoomStep = 0.5;

        /// <summary>
        /// CEF starts once per process, with the process handler of the first browser made.
        /// </summary>
        private static IBrowserProcessHandler processHandler;

        private readonly CEFSharpFindHandler findHandler = new CEFSharpFindHandler();
        private readonly CEFSharpContextMenuHandler menuHandler = new CEFSharpContextMenuHandler();
        private float cornerRadius;

        public event EventHandler<OnDragEnterArg> BrowserDragEnter = (a, b) => { };

        /// <summary>
        /// Raised with the find identifier when a search has its final count.
        /// </summary>
        public event EventHandler<int> FindFinished = (a, b) => { };

        /// <param name="events">The host's answers to navigation and key events.</param>
        /// <param name="useExternalMessageLoop">True when CEF runs its own message loop; false
        /// when this process pumps it from the dispatcher.</param>
        public CEFSharpBrowser(ICEFSharpEvents events, bool useExternalMessageLoop = false)
        {
            StartCef(useExternalMessageLoop);

            KeyboardHandler = new CEFSharpKeyboardHandler(events);
            KeyboardHandler.OnShortcutPressedFired += OnShortcutPressed;
            DownloadHandler = new CEFSharpDownloadHandler();
            LifeSpanHandler = new CEFSharpLifeSpanHandler();
            findHandler.OnFinalUpdateFired += (sender, identifier) => FindFinished(this, identifier);

            WebBrowser = new DG_ChromiumWebBrowser
            {
                KeyboardHandler = KeyboardHandler,
                DownloadHandler = DownloadHandler,
                DragHandler = new CefSharpDragHandler { Browser = this },
                FindHandler = findHandler,
                MenuHandler = menuHandler,
                LifeSpanHandler = LifeSpanHandler,
                RequestHandler = new BeforeBrowseHandler(events)
            };
            Child = WebBrowser;
            SizeChanged += (sender, e) => UpdateClip();
        }

        public DG_ChromiumWebBrowser WebBrowser { get; private set; }

        public CEFSharpKeyboardHandler KeyboardHandler { get; private set; }

        public CEFSharpDownloadHandler DownloadHandler { get; private set; }

        /// <summary>
        /// Its BrowserInited event and isBrowserInited tell when the browser is ready.
        /// </summary>
        public CEFSharpLifeSpanHandler LifeSpanHandler { get; private set; }

        public bool ContextMenuDisabled
        {
            get { return menuHandler.ContextMenuDisabled; }
            set { menuHandler.ContextMenuDisabled = value; }
        }

        public string SearchText
        {
            get { return findHandler.SearchText; }
            set { findHandler.SearchText = value; }
        }

        public bool CaseSensitive
        {
            get { return findHandler.CaseSensitive; }
            set { findHandler.CaseSensitive = value; }
        }

        public int FindResultCount => findHandler.ResultCount;

        public int FindActiveMatch => findHandler.LastResult;

        public void Load(string url)
        {
            WebBrowser.Load(url);
        }

        /// <summary>
        /// Searches the page for SearchText; FindFinished tells the result.
        /// </summary>
        public void Find(bool forward, bool findNext)
        {
            WebBrowser.GetBrowser().GetHost().Find(SearchText, forward, CaseSensitive, findNext);
        }

        /// <summary>
        /// The browser's size in pixels.
        /// </summary>
        public void SetSize(int width, int height)
        {
            WebBrowser.Width = width;
            WebBrowser.Height = height;
        }

        /// <summary>
        /// Rounds the visible corners; 0 shows square ones.
        /// </summary>
        public void SetCornerRadius(float radius)
        {
            cornerRadius = radius;
            UpdateClip();
        }

        public void Browser_OnDragEnter(OnDragEnterArg arg)
        {
            BrowserDragEnter(this, arg);
        }

        private void UpdateClip()
        {
            Clip = cornerRadius > 0 ? new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight), cornerRadius, cornerRadius) : null;
        }

        /// <summary>
        /// The keyboard handler runs on CEF's thread; the zoom changes on the dispatcher.
        /// </summary>
        private void OnShortcutPressed(object sender, CEFSharpKeyboardHandler.ShortcutEventArg e)
        {
            if (e.command == ShortcutCommands.ZoomIn)
                Dispatcher.Invoke(() => WebBrowser.ZoomLevel += ZoomStep);
            else if (e.command == ShortcutCommands.ZoomOut)
                Dispatcher.Invoke(() => WebBrowser.ZoomLevel -= ZoomStep);
        }

        /// <summary>
        /// With the dispatcher pump, CEF asks CEFSharpBrowserProcessHandler for work and the
        /// timer runs it on this thread; otherwise CEF runs its own loop and
        /// CEFSharpExternalBrowserProcessHandler schedules nothing.
        /// </summary>
        private static void StartCef(bool useExternalMessageLoop)
        {
            if (processHandler != null)
                return;
            if (useExternalMessageLoop)
            {
                processHandler = new CEFSharpExternalBrowserProcessHandler();
                Cef.Initialize(new CefSettings { MultiThreadedMessageLoop = true }, true, processHandler);
            }
            else
            {
                var pumpHandler = new CEFSharpBrowserProcessHandler();
                processHandler = pumpHandler;
                Cef.Initialize(new CefSettings { MultiThreadedMessageLoop = false, ExternalMessagePump = true }, true, pumpHandler);
                pumpHandler.Start();
            }
        }

        /// <summary>
        /// Asks the host before each navigation; true from the host cancels it.
        /// </summary>
        private class BeforeBrowseHandler : CefSharp.Handler.RequestHandler
        {
            private readonly ICEFSharpEvents events;

            public BeforeBrowseHandler(ICEFSharpEvents events)
            {
                this.events = events;
            }

            protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
            {
                return events.OnBeforeBrowse(request.Url);
            }
        }
    }
}
