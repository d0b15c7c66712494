/*
 * Records the outcome of a find request: only a search's final result updates ResultCount and
 * LastResult, then OnFinalUpdateFired passes the request identifier to subscribers.
 */
using System;

using CefSharp;
using CefSharp.Structs;
using CefSharp.Wpf;

namespace ElneTo
{
    /// <summary>
    /// CefSharp Find Handler used to intercept, and modify, "find" events from DG_ChromiumWebBrowser
    /// </summary>
    internal class CEFSharpFindHandler : IFindHandler
    {
        public event EventHandler<int> OnFinalUpdateFired = (a, b) => { };


        public string SearchText { get; set; }


        public bool CaseSensitive { get; set; }


        public int ResultCount { get; private set; }


        public int LastResult { get; private set; }



        public void OnFindResult(IWebBrowser chromiumWebBrowser, IBrowser browser, int identifier, int count,
            Rect selectionRect, int activeMatchOrdinal, bool finalUpdate)
        {
            // Intermediate updates are ignored, so both properties keep the previous search's
            // values until the final one arrives.
            if (finalUpdate)
            {
                this.ResultCount = count;
                this.LastResult = activeMatchOrdinal;
                OnFinalUpdateFired(this, identifier);
            }
        }
    }
}
