using CefSharp;

namespace ElneTo
{
    /// <summary>
    /// This can also be the same class as CEFSharpBrowserProcessHandler but not depends on Dispatcher.
    /// Keeps above two (CEFSharpBrowserProcessHandler and CEFSharpExternalBrowserProcessHandler) NOT derived from each other.
    /// </summary>
    public class CEFSharpExternalBrowserProcessHandler : IBrowserProcessHandler
    {
        /// <summary>
        /// Left empty, because an external message loop needs no scheduling here.
        /// </summary>
        public void OnScheduleMessagePumpWork(long delay)
        {            
        }
        public void OnContextInitialized()
        {
        }
        public void Dispose()
        {
        }
    }
}
