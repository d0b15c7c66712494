/*
 * Hooks mirroring CefSharp's navigation and keyboard callbacks. Each takes the event details and
 * answers with a bool.
 */
using CefSharp;

namespace ElneTo
{
    public interface ICEFSharpEvents
    {
        bool OnBeforeBrowse(string url);
        bool OnPreKeyEvent(KeyType keyType, int windowsKeyCode, CefEventFlags modifiers, bool isSystemKey);
        bool OnKeyEvent(KeyType keyType, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }
}
