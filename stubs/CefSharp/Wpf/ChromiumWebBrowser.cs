// Stand-in for the Chromium browser engine (CefSharp): the WPF browser control. It renders
// nothing; it keeps the address, history and zoom, runs the registered request and life span
// handlers when a page is loaded, and hands key presses to the keyboard handler.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly StandInBrowser browser;
        private bool isCreated;

        public ChromiumWebBrowser()
        {
            browser = new StandInBrowser(this);
            IsVisibleChanged += (sender, e) => OnBrowserWasHidden(!(bool)e.NewValue);
        }

        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IFindHandler FindHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }

        public string Address { get; private set; }
        public double ZoomLevel { get; set; }

        /// <summary>
        /// True while the control is hidden; a hidden browser paints nothing.
        /// </summary>
        public bool IsBrowserHidden { get; private set; }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        /// <summary>
        /// Navigates on the engine's loop: the request handler may cancel, and the first
        /// navigation that goes through creates the browser.
        /// </summary>
        public void Load(string url)
        {
            Cef.Post(() => Navigate(url, true));
        }

        internal bool Navigate(string url, bool addToHistory)
        {
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, browser, browser, new Request(url), false, false))
                return false;
            if (addToHistory)
                browser.AddToHistory(url);
            Address = url;
            if (!isCreated)
            {
                isCreated = true;
                LifeSpanHandler?.OnAfterCreated(this, browser);
            }
            return true;
        }

        /// <summary>
        /// A key press goes to the keyboard handler as the engine's raw key down; a true answer
        /// consumes it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (KeyboardHandler == null)
                return;
            bool isSystemKey = e.Key == Key.System;
            int keyCode = KeyInterop.VirtualKeyFromKey(isSystemKey ? e.SystemKey : e.Key);
            var modifiers = CefEventFlags.None;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                modifiers |= CefEventFlags.ShiftDown;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                modifiers |= CefEventFlags.ControlDown;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                modifiers |= CefEventFlags.AltDown;
            bool isKeyboardShortcut = false;
            e.Handled = KeyboardHandler.OnPreKeyEvent(this, browser, KeyType.RawKeyDown, keyCode, 0, modifiers, isSystemKey, ref isKeyboardShortcut)
                || KeyboardHandler.OnKeyEvent(this, browser, KeyType.RawKeyDown, keyCode, 0, modifiers, isSystemKey);
        }

        protected virtual void OnBrowserWasHidden(bool hidden)
        {
            IsBrowserHidden = hidden;
        }

        private class Request : IRequest
        {
            public Request(string url)
            {
                Url = url;
            }

            public string Url { get; }
        }

        /// <summary>
        /// The browser, its host and its only frame in one: history and navigation are kept; the
        /// editing, printing and spelling commands have no page to act on.
        /// </summary>
        private class StandInBrowser : IBrowser, IBrowserHost, IFrame
        {
            private readonly ChromiumWebBrowser owner;
            private readonly List<string> history = new List<string>();
            private int current = -1;
            private int findIdentifier;

            public StandInBrowser(ChromiumWebBrowser owner)
            {
                this.owner = owner;
            }

            public IFrame FocusedFrame => this;

            public IBrowserHost GetHost() => this;

            public void AddToHistory(string url)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(url);
                current = history.Count - 1;
            }

            public void GoBack() => Go(-1);

            public void GoForward() => Go(1);

            private void Go(int step)
            {
                int target = current + step;
                if (target >= 0 && target < history.Count)
                    Cef.Post(() => { if (owner.Navigate(history[target], false)) current = target; });
            }

            public void StopLoad() { }

            public void Reload(bool ignoreCache)
            {
                if (owner.Address != null)
                    Cef.Post(() => owner.Navigate(owner.Address, false));
            }

            public void LoadUrl(string url) => owner.Load(url);

            /// <summary>
            /// The stand-in shows no page text, so every search ends with no match.
            /// </summary>
            public void Find(string searchText, bool forward, bool matchCase, bool findNext)
            {
                int identifier = ++findIdentifier;
                Cef.Post(() => owner.FindHandler?.OnFindResult(owner, this, identifier, 0, new Structs.Rect(), 0, true));
            }

            public void AddWordToDictionary(string word) { }
            public void Print() { }
            public void Cut() { }
            public void Copy() { }
            public void Paste() { }
            public void ViewSource() { }
            public void Undo() { }
            public void Redo() { }
            public void SelectAll() { }
        }
    }
}
