using System.Collections.Generic;

using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;

namespace ElneTo
{
    /// <summary>
    /// CefSharp Drag Handler used to intercept, and modify,
    /// "OnDraggableRegionsChanged" and "OnDragEnter"
    /// events from DG_ChromiumWebBrowser
    /// </summary>
    public class CefSharpDragHandler : IDragHandler
    {
        /// <summary>
        /// Must be set before any drag starts, since OnDragEnter calls through it.
        /// </summary>
        public CEFSharpBrowser Browser { get; set; }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
            //Raised when the browser changes draggable regions (i.e. custom draggable areas in app)
        }



        /// <summary>
        /// Values from the drag data are copied into an event argument; the browser's handler may
        /// set isDefaultHandled, and returning true cancels the default drag.
        /// </summary>
        bool IDragHandler.OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            //Raised if the browser initializes a drag (i.e. from in app, out to desktop)   
            var ev = new CEFSharpBrowser.OnDragEnterArg()
            {
                operationsMask = (int)mask,
                dragOutFile = dragData.FileName,
                dragInFiles = dragData.FileNames,
                urlOfDraggedLink = dragData.LinkUrl,
                fragmentHtml = dragData.FragmentHtml,
                fragmentText = dragData.FragmentText,
                isDefaultHandled = false
            };
            Browser.Browser_OnDragEnter(ev);
            return ev.isDefaultHandled;
        }
    }
}
