/*
 * Keeps navigation in the existing browser by loading popup targets into the opening frame, and
 * reports when the browser has been created.
 */
using System;
using CefSharp;

namespace ElneTo
{
    //CEF Handler classes handle CEF browser song and dance
    //They are used to intercept and modify program responses to CEF events
    //https://github.com/cefsharp/CefSharp/tree/master/CefSharp.Example/Handlers

    public class CEFSharpLifeSpanHandler : ILifeSpanHandler
    {
        public event EventHandler<bool> BrowserInited = (a, b) => { };

        public bool isBrowserInited = false;

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            // The popup's URL loads into the frame that requested it, and returning true cancels
            // the popup window itself.
            frame.LoadUrl(targetUrl);

            return true;
        }


        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            // The flag is set before the event, so code that subscribes later can check
            // isBrowserInited instead of waiting for an event that has already fired.
            this.isBrowserInited = true;
            BrowserInited(this, true);
        }


        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }


        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
