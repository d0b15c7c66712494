/*
 * Runs CEF message-loop work from a timer, passing each call to the dispatcher of the thread that
 * built the handler. CEF's schedule callback creates the timer once, Start runs it, and dispatcher
 * shutdown or Dispose stops it.
 */
using CefSharp;
using System;
using System.Timers;
using System.Windows.Threading;

namespace ElneTo
{
    public class CEFSharpBrowserProcessHandler : IBrowserProcessHandler
    {
        // How often should CEF take time out for work, ~60fps (16ms)
        const int MaxTimerDelay = 16;
        private readonly Dispatcher dispatcher;
        static bool inMessageLoop;
        private Timer timer;

        public CEFSharpBrowserProcessHandler()
        {
            // Captured on the constructing thread, so every tick runs CEF work on that thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.ShutdownStarted += DispatcherShutdownStarted;
        }

        public void Start()
        {
            if (timer != null)
            {
                timer.Start();
            }
        }

        public void OnContextInitialized()
        {

        }

        public void OnScheduleMessagePumpWork(long delay)
        {
            if (delay > MaxTimerDelay)
            {
                delay = MaxTimerDelay;
            }

            // The delay is clamped but only decides creation: the first request with zero or
            // negative delay builds an auto-reset timer whose interval is fixed at 16 ms.
            if (delay <= 0 && timer == null)
            {
                timer = new Timer
                {
                    Interval = MaxTimerDelay,
                    AutoReset = true
                };

                timer.Elapsed += TimerTick;
            }
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Stop();

                timer.Dispose();
                timer = null;
            }

        }

        private void DispatcherShutdownStarted(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Elapsed fires on pool threads; the shared static flag makes an overlapping tick
            // return at once.
            if (inMessageLoop) return;
            inMessageLoop = true;
            dispatcher.Invoke(new Action(() => Cef.DoMessageLoopWork()));
            inMessageLoop = false;       
        }
    }
}
