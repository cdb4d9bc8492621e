/*
 * Runs a DispatcherTimer that is started at construction with a five-second interval and stopped
 * on disposal. Dispose and the finalizer both route through Dispose(bool), and the disposed flag
 * makes that cleanup run only once.
 */
using IXROREL.CommonLibrary.Logging;
using System;
using System.Windows.Threading;

namespace MIVOVEX.ML.BackgroundSysTray.Observer
{
    public class ObserverMain : IDisposable
    {
        public ObserverMain()
        {
            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, and
            // setting IsEnabled to true starts it.
            _dispatcherTimerMain = new DispatcherTimer();
            _dispatcherTimerMain.Interval = TimeSpan.FromSeconds(5);
            _dispatcherTimerMain.Tick += _timer_Tick;
            _dispatcherTimerMain.IsEnabled = true;
        }

        ~ObserverMain()
        {
            // Passing false skips the timer so that only the flag is set.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

            try
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        // The timer is stopped and cleared only while it is running. A timer that
                        // has already stopped keeps its reference.
                        if (_dispatcherTimerMain != null && _dispatcherTimerMain.IsEnabled)
                        {
                            _dispatcherTimerMain.Stop();
                            _dispatcherTimerMain = null;
                        }
                    }
                    disposed = true;
                }
            }
            catch(System.Exception ex)
            {
                LoggingServices.Instance.WriteLine<ObserverMain>("Dispose. Exception:" + ex.Message + ex.InnerException?.ToString());
                // Repeats the stop so that the timer does not keep ticking when an exception
                // interrupts the normal path.
                if (_dispatcherTimerMain != null && _dispatcherTimerMain.IsEnabled)
                {
                    _dispatcherTimerMain.Stop();
                    _dispatcherTimerMain = null;
                }
            }
        }

        private void _timer_Tick(object sender, System.EventArgs e)
        {

        }

        private bool disposed = false;

        private DispatcherTimer _dispatcherTimerMain;
    }
}
