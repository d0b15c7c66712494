/*
 * Lets the application observe and steer downloads: every request is allowed, and before each
 * download starts, subscribers to OnBeforeDownloadFired can cancel it or turn off the Save As
 * dialog through the event argument. Updates go to OnDownloadUpdatedFired, and an item a
 * subscriber marks cancelled is cancelled in CEF.
 */
using System;

using CefSharp;
using CefSharp.Wpf;

namespace ElneTo
{
    /// <summary>
    /// CefSharp Download Handler used to intercept, and modify, download events from DG_ChromiumWebBrowser
    /// </summary>
    public class CEFSharpDownloadHandler : IDownloadHandler
    {
        public event EventHandler<BeforeDownloadItemEventArg> OnBeforeDownloadFired = (a, b) => { };
        public event EventHandler<DownloadItem> OnDownloadUpdatedFired = (a, b) => { };

        public class BeforeDownloadItemEventArg : EventArgs
        {
            public DownloadItem downloadItem;
            /// <summary>
            /// Defaults to true, so the Save As dialog appears unless a subscriber clears it.
            /// </summary>
            public bool showDefSaveAsDlg = true;

            public BeforeDownloadItemEventArg(DownloadItem ditem)
            {
                this.downloadItem = ditem;
            }
        }

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            return true;
        }


        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if ((downloadItem.IsValid) && (!callback.IsDisposed))
            {
                var fireArg = new BeforeDownloadItemEventArg(downloadItem);

                OnBeforeDownloadFired(this, fireArg);

                // Checked again because subscribers run in between; the download then continues
                // under the suggested file name.
                if ((!callback.IsDisposed) && (!fireArg.downloadItem.IsCancelled))
                {
                    callback.Continue(fireArg.downloadItem.SuggestedFileName, fireArg.showDefSaveAsDlg);
                }
            }
        }


        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            if ((downloadItem.IsValid) && (!callback.IsDisposed))
            {
                OnDownloadUpdatedFired(this, downloadItem);
                // Read after subscribers run, so one that marks the item cancelled makes this call
                // stop the download.
                if ((!callback.IsDisposed) && (downloadItem.IsCancelled))
                {
                    callback.Cancel();
                }
            }
        }

    }
}
