// Stand-in for the Chromium browser engine (CefSharp): the browser, frame, menu, download and
// drag types that the library's handlers call.
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Empty in this stub, while CefSharp's IWebBrowser carries the loading, address and navigation
    /// members of a browser control.
    /// </summary>
    public interface IWebBrowser { }

    public interface IBrowser
    {
        IFrame FocusedFrame { get; }
        IBrowserHost GetHost();
        void GoBack();
        void GoForward();
        void StopLoad();
        void Reload(bool ignoreCache);
    }

    public interface IBrowserHost
    {
        void Print();
        void Find(string searchText, bool forward, bool matchCase, bool findNext);
        void AddWordToDictionary(string word);
    }

    public interface IFrame
    {
        void Cut();
        void Copy();
        void Paste();
        void ViewSource();
        void Undo();
        void Redo();
        void SelectAll();
        void LoadUrl(string url);
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IContextMenuParams
    {
        string SelectionText { get; }
        string MisspelledWord { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
        string GetLabelAt(int index);
        CefMenuCommand GetCommandIdAt(int index);
        bool IsEnabledAt(int index);
    }

    public interface IRunContextMenuCallback
    {
        bool IsDisposed { get; }
        void Cancel();
    }

    /// <summary>
    /// Numbered from 0 in this stub; CefSharp uses Chromium's fixed command ids (Back is 100), so
    /// casting these values to or from int does not match the library.
    /// </summary>
    public enum CefMenuCommand
    {
        NotFound = -1,
        Back,
        Forward,
        Reload,
        ReloadNoCache,
        StopLoad,
        Undo,
        Redo,
        Cut,
        Copy,
        Paste,
        SelectAll,
        Find,
        Print,
        ViewSource,
        AddToDictionary
    }

    [System.Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }

    public enum KeyType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char
    }

    public class DownloadItem
    {
        public bool IsValid { get; set; }
        public bool IsCancelled { get; set; }
        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback
    {
        bool IsDisposed { get; }
        void Cancel();
    }

    public interface IDragData
    {
        string FileName { get; }
        IList<string> FileNames { get; }
        string LinkUrl { get; }
        string FragmentHtml { get; }
        string FragmentText { get; }
    }

    public class DraggableRegion { }

    public enum WindowOpenDisposition
    {
        CurrentTab,
        NewPopup
    }

    public interface IPopupFeatures { }

    public interface IWindowInfo { }

    public interface IBrowserSettings { }
}

namespace CefSharp.Enums
{
    [System.Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Move = 16,
        Every = uint.MaxValue
    }
}

namespace CefSharp.Structs
{
    public struct Rect
    {
        public Rect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }
}
