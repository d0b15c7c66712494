/*
 * Checks the browser-engine handler classes against hand-made fakes of the engine's callbacks and
 * of the host's event sink. Each test builds one handler, calls its engine-facing methods directly
 * with null browsers, and asserts on what the fakes recorded: which key calls reached the host,
 * what the download callbacks were told, which results and events the find and life span handlers
 * produced, and whether the context menu was cleared.
 */
using System.Collections.Generic;
using CefSharp;
using CefSharp.Structs;
using ElneTo;
using Xunit;

public class CefHandlerTests
{
    /// <summary>
    /// Stands in for the host: each call appends its kind and key code or URL to Calls and returns
    /// the shared Answer flag, so a test sees both whether and in what order the handler asked.
    /// </summary>
    private class HostEvents : ICEFSharpEvents
    {
        public List<string> Calls = new List<string>();
        public bool Answer;
        public bool OnBeforeBrowse(string url) { Calls.Add("browse " + url); return Answer; }
        public bool OnPreKeyEvent(KeyType keyType, int windowsKeyCode, CefEventFlags modifiers, bool isSystemKey) { Calls.Add("pre " + windowsKeyCode); return Answer; }
        public bool OnKeyEvent(KeyType keyType, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey) { Calls.Add("key " + windowsKeyCode); return Answer; }
    }

    /// <summary>
    /// One fake serves both download callbacks; ContinuedPath and ShowDialog stay null until
    /// Continue runs, which tells a continue with false apart from no continue at all.
    /// </summary>
    private class Callback : IBeforeDownloadCallback, IDownloadItemCallback
    {
        public bool IsDisposed { get; set; }
        public string ContinuedPath;
        public bool? ShowDialog;
        public bool Cancelled;
        public void Continue(string downloadPath, bool showDialog) { ContinuedPath = downloadPath; ShowDialog = showDialog; }
        public void Cancel() { Cancelled = true; }
    }

    private class Frame : IFrame
    {
        public string LoadedUrl;
        public void LoadUrl(string url) { LoadedUrl = url; }
        public void Cut() { }
        public void Copy() { }
        public void Paste() { }
        public void ViewSource() { }
        public void Undo() { }
        public void Redo() { }
        public void SelectAll() { }
    }

    /// <summary>
    /// Starts with three items so that a call to Clear shows up as Count dropping to 0.
    /// </summary>
    private class MenuModel : IMenuModel
    {
        public int Count { get; set; } = 3;
        public bool Clear() { Count = 0; return true; }
        public string GetLabelAt(int index) => "";
        public CefMenuCommand GetCommandIdAt(int index) => CefMenuCommand.NotFound;
        public bool IsEnabledAt(int index) => true;
    }

    [Fact]
    public void CtrlNumpadPlusAndMinusZoomWithoutAskingTheHost()
    {
        var host = new HostEvents();
        var handler = new CEFSharpKeyboardHandler(host);
        var commands = new List<ShortcutCommands>();
        handler.OnShortcutPressedFired += (s, e) => commands.Add(e.command);
        IKeyboardHandler keyboard = handler;

        // 107 and 109 are the Windows virtual-key codes for numpad plus and minus; with Control
        // held, and Shift too in the first call, both raw key downs are consumed as zoom shortcuts
        // and the host is never asked.
        Assert.True(keyboard.OnKeyEvent(null, null, KeyType.RawKeyDown, 107, 0, CefEventFlags.ControlDown | CefEventFlags.ShiftDown, false));
        Assert.True(keyboard.OnKeyEvent(null, null, KeyType.RawKeyDown, 109, 0, CefEventFlags.ControlDown, false));

        Assert.Equal(new[] { ShortcutCommands.ZoomIn, ShortcutCommands.ZoomOut }, commands);
        Assert.Empty(host.Calls);
    }

    [Fact]
    public void OtherKeysAreAnsweredByTheHost()
    {
        var host = new HostEvents { Answer = true };
        var handler = new CEFSharpKeyboardHandler(host);
        handler.OnShortcutPressedFired += (s, e) => Assert.Fail("no shortcut expected");
        IKeyboardHandler keyboard = handler;
        bool isShortcut = false;

        // Without Control, numpad plus is not a shortcut, and neither is a Ctrl+numpad minus that
        // arrives as a key up; both go to the host, whose true answer comes back, as does the
        // pre-key call for key 65.
        Assert.True(keyboard.OnKeyEvent(null, null, KeyType.RawKeyDown, 107, 0, CefEventFlags.None, false));
        Assert.True(keyboard.OnKeyEvent(null, null, KeyType.KeyUp, 109, 0, CefEventFlags.ControlDown, false));
        Assert.True(keyboard.OnPreKeyEvent(null, null, KeyType.RawKeyDown, 65, 0, CefEventFlags.ControlDown, false, ref isShortcut));
        host.Answer = false;
        // With the host answering false, the handler returns false too, and the calls are recorded
        // in the order made.
        Assert.False(keyboard.OnKeyEvent(null, null, KeyType.RawKeyDown, 65, 0, CefEventFlags.None, false));

        Assert.Equal(new[] { "key 107", "key 109", "pre 65", "key 65" }, host.Calls);
    }

    [Fact]
    public void ValidDownloadContinuesWithSuggestedNameAndSubscribersDialogChoice()
    {
        var handler = new CEFSharpDownloadHandler();
        // The subscriber's choice on the event args is what reaches Continue as the dialog flag,
        // and the path passed is the item's suggested name.
        handler.OnBeforeDownloadFired += (s, e) => e.showDefSaveAsDlg = false;
        var callback = new Callback();

        handler.OnBeforeDownload(null, null, new DownloadItem { IsValid = true, SuggestedFileName = "report.pdf" }, callback);

        Assert.Equal("report.pdf", callback.ContinuedPath);
        Assert.False(callback.ShowDialog);
    }

    [Fact]
    public void DownloadIsNotContinuedWhenCancelledInvalidOrDisposed()
    {
        var handler = new CEFSharpDownloadHandler();
        // The subscriber marks the item cancelled for one name; an invalid item and a disposed
        // callback are the other two cases, and none of the three gets Continue.
        handler.OnBeforeDownloadFired += (s, e) => e.downloadItem.IsCancelled = e.downloadItem.SuggestedFileName == "cancel";
        var cancelled = new Callback();
        var invalid = new Callback();
        var disposed = new Callback { IsDisposed = true };

        handler.OnBeforeDownload(null, null, new DownloadItem { IsValid = true, SuggestedFileName = "cancel" }, cancelled);
        handler.OnBeforeDownload(null, null, new DownloadItem { IsValid = false, SuggestedFileName = "a" }, invalid);
        handler.OnBeforeDownload(null, null, new DownloadItem { IsValid = true, SuggestedFileName = "a" }, disposed);

        Assert.Null(cancelled.ContinuedPath);
        Assert.Null(invalid.ContinuedPath);
        Assert.Null(disposed.ContinuedPath);
    }

    [Fact]
    public void UpdateOfCancelledItemCancelsItsCallback()
    {
        var handler = new CEFSharpDownloadHandler();
        var updates = new List<DownloadItem>();
        handler.OnDownloadUpdatedFired += (s, e) => updates.Add(e);
        var running = new Callback();
        var cancelled = new Callback();

        // Every update is raised to subscribers, but only the callback of the cancelled item gets
        // Cancel.
        handler.OnDownloadUpdated(null, null, new DownloadItem { IsValid = true }, running);
        handler.OnDownloadUpdated(null, null, new DownloadItem { IsValid = true, IsCancelled = true }, cancelled);

        Assert.False(running.Cancelled);
        Assert.True(cancelled.Cancelled);
        Assert.Equal(2, updates.Count);
    }

    [Fact]
    public void OnlyTheFinalFindUpdateStoresTheResult()
    {
        var handler = new CEFSharpFindHandler();
        var identifiers = new List<int>();
        handler.OnFinalUpdateFired += (s, id) => identifiers.Add(id);

        // An update with final false leaves ResultCount at 0; the final one stores the count 5 as
        // ResultCount and the active match 2 as LastResult, and raises the event once with
        // identifier 7.
        handler.OnFindResult(null, null, 7, 3, new Rect(), 1, false);
        Assert.Equal(0, handler.ResultCount);
        handler.OnFindResult(null, null, 7, 5, new Rect(), 2, true);

        Assert.Equal(5, handler.ResultCount);
        Assert.Equal(2, handler.LastResult);
        Assert.Equal(new[] { 7 }, identifiers);
    }

    [Fact]
    public void PopupLoadsInTheFrameAndCreationIsReported()
    {
        var handler = new CEFSharpLifeSpanHandler();
        var frame = new Frame();
        bool noJavascriptAccess = false;
        bool? inited = null;
        handler.BrowserInited += (s, e) => inited = handler.isBrowserInited && e;

        // OnBeforePopup loads the target URL into the given frame and returns true, which in
        // CefSharp cancels the popup window; no new browser is handed out.
        Assert.True(handler.OnBeforePopup(null, null, frame, "https://example.test/", "", WindowOpenDisposition.NewPopup, true, null, null, null, ref noJavascriptAccess, out var newBrowser));
        Assert.Equal("https://example.test/", frame.LoadedUrl);
        Assert.Null(newBrowser);

        // By the time BrowserInited is raised, isBrowserInited is already set, and the event
        // argument is true.
        handler.OnAfterCreated(null, null);
        Assert.True(inited);
    }

    [Fact]
    public void ContextMenuIsClearedOnlyWhenDisabled()
    {
        var handler = new CEFSharpContextMenuHandler();
        var menu = new MenuModel();

        // With the menu enabled the model keeps its three items; setting ContextMenuDisabled makes
        // the next call clear it.
        handler.OnBeforeContextMenu(null, null, null, null, menu);
        Assert.Equal(3, menu.Count);

        handler.ContextMenuDisabled = true;
        handler.OnBeforeContextMenu(null, null, null, null, menu);
        Assert.Equal(0, menu.Count);
    }
}
