/*
 * Turns Ctrl with numpad plus or minus into a zoom shortcut event and hands every other key event
 * to the ICEFSharpEvents object given to the constructor, whose return value decides whether the
 * key counts as handled.
 */
using System;

using CefSharp;
using CefSharp.Wpf;

namespace ElneTo
{
    //CEF Handler classes handle CEF browser song and dance
    //They are used to intercept and modify program responses to CEF events
    //https://github.com/cefsharp/CefSharp/tree/master/CefSharp.Example/Handlers

    public class CEFSharpKeyboardHandler : IKeyboardHandler
    {
        private ICEFSharpEvents eventhandler;

        public class ShortcutEventArg : EventArgs
        {
            public ShortcutCommands command;
        }

        public event EventHandler<ShortcutEventArg> OnShortcutPressedFired = (a, b) => { };


        public CEFSharpKeyboardHandler(ICEFSharpEvents evHandler)
        {
            eventhandler = evHandler;
        }


        bool IKeyboardHandler.OnKeyEvent(IWebBrowser browserControl, IBrowser browser, 
            KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            if (type == KeyType.RawKeyDown)
            {
                if (windowsKeyCode == 107 || windowsKeyCode == 109) //Numpad +/-
                {
                    if ((modifiers & CefEventFlags.ControlDown) != 0)
                    {
                        // Example: Ctrl with numpad plus gives code 107 and raises ZoomIn, while
                        // 109 raises ZoomOut; returning true keeps the key from the page and from
                        // the delegate.
                        var ev = new ShortcutEventArg() { command = (windowsKeyCode == 107) ? ShortcutCommands.ZoomIn : ShortcutCommands.ZoomOut };
                        OnShortcutPressedFired(this, ev);
                        return true;
                    }
                }
            }
            // Also reached for numpad plus or minus without Ctrl and for every event that is not a
            // raw key-down.
            return eventhandler.OnKeyEvent(type, windowsKeyCode, nativeKeyCode, modifiers, isSystemKey);
        }

        bool IKeyboardHandler.OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, 
            KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Every pre-key event goes to the delegate; the zoom keys are only intercepted in
            // OnKeyEvent.
            return eventhandler.OnPreKeyEvent(type, windowsKeyCode, modifiers, isSystemKey);
        }

    }
}
