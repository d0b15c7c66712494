// Stand-in for the Chromium browser engine (CefSharp): start-up and the message loop. The engine
// is not rebuilt; its work is the browsers' navigations, queued here until the loop runs them.
using System;
using System.Collections.Concurrent;

namespace CefSharp
{
    public class CefSettings
    {
        /// <summary>
        /// True: the engine runs its own loop and work runs at once. False: work waits for
        /// DoMessageLoopWork.
        /// </summary>
        public bool MultiThreadedMessageLoop { get; set; } = true;

        /// <summary>
        /// With this set, the engine asks the process handler when the loop should run.
        /// </summary>
        public bool ExternalMessagePump { get; set; }
    }

    public static class Cef
    {
        private static readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        private static CefSettings settings;
        private static IBrowserProcessHandler processHandler;

        private static bool isInitialized;

        /// <summary>
        /// Starts the engine once; a second call returns false.
        /// </summary>
        public static bool Initialize(CefSettings cefSettings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            if (isInitialized)
                return false;
            settings = cefSettings;
            processHandler = browserProcessHandler;
            isInitialized = true;
            processHandler?.OnContextInitialized();
            if (settings.ExternalMessagePump)
                processHandler?.OnScheduleMessagePumpWork(0);
            return true;
        }

        /// <summary>
        /// Runs the work queued since the last call.
        /// </summary>
        public static void DoMessageLoopWork()
        {
            while (work.TryDequeue(out var item))
                item();
        }

        internal static void Post(Action item)
        {
            if (settings == null || settings.MultiThreadedMessageLoop)
            {
                item();
                return;
            }
            work.Enqueue(item);
            if (settings.ExternalMessagePump)
                processHandler?.OnScheduleMessagePumpWork(0);
        }
    }
}
