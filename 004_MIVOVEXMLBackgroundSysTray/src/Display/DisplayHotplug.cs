using MIVOVEX.ML.BackgroundSysTray;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using IXROREL.CommonLibrary.Logging;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Timers;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Debounces display-change notifications: each event restarts a 500 ms one-shot timer, so a
    /// burst of changes leads to a single update.
    /// </summary>
    public static class DisplayHotplug
    {
        private const uint DisplayEventTimerInterval = 500; //milliseconds
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
        /// </summary>
        private static readonly Timer DisplayChangeEventTimer = new Timer(DisplayEventTimerInterval);

        /// <summary>  
        /// Event function to handle display change events.  
        /// </summary>  
        public static void DisplaySettingsChangeEvent(object sender, EventArgs eArg)
        {
            try
            {
                PixelScaling.PixelScalingEnabledNotification();
                UpdateDisplayChangeTimer(true);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "DisplaySettingsChangeEvent. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
        }

        /// <summary>  
        /// Function to notify Display change timer to trigger event to Kernel Driver CUI
        /// </summary>  
        public static void NotifyHotplugEvent()
        {
            UpdateDisplayChangeTimer(true);
        }

        /// <summary>
        /// Function to update display change timer to discover new display
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void UpdateDisplayChangeTimer(bool bEnable)
        {
            try
            {
                if (bEnable)
                {
                    // Restarting a timer that is already running pushes the update back by another
                    // 500 ms from the latest event.
                    if (DisplayChangeEventTimer.Enabled)
                    {
                        DisplayChangeEventTimer.Enabled = false;
                        DisplayChangeEventTimer.Stop();
                    }
                    DisplayChangeEventTimer.Interval = DisplayEventTimerInterval;
                    // Remove the handler before adding it again, whether or not the timer is
                    // running; otherwise repeated events would attach it several times and one
                    // tick would run the update several times.
                    DisplayChangeEventTimer.Elapsed -= DisplayChangeTimerEvent;
                    DisplayChangeEventTimer.Elapsed += DisplayChangeTimerEvent;
                    // One shot only: after firing once, the timer waits for the next event before
                    // it runs again.
                    DisplayChangeEventTimer.AutoReset = false;
                    DisplayChangeEventTimer.Enabled = true;
                }
                else
                {
                    DisplayChangeEventTimer.Enabled = false;
                    DisplayChangeEventTimer.Stop();
                    DisplayChangeEventTimer.Elapsed -= DisplayChangeTimerEvent;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "UpdateDisplayChangeTimer. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
        }

        /// <summary>  
        /// Event function to handle display change timer.  
        /// </summary>  
        private static void DisplayChangeTimerEvent(object source, ElapsedEventArgs eArg)
        {
            try
            {
                // Stops the timer and detaches the handler before doing the work, so the next
                // event starts from a clean state.
                UpdateDisplayChangeTimer(false);
                // Blocks the timer thread until the update finishes; a slow update holds that
                // thread for the whole time.
                ProcessDisplayChangeAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "DisplayChangeTimerEvent. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
        }

        /// <summary>
        /// Update changes in the display
        /// </summary>
        private static async Task ProcessDisplayChangeAsync()
        {
            try
            {
                await SystrayAppContext.Instance.SendDataToMIVOVEXApp("UpdateDisplay", "DisplayChange", "").ConfigureAwait(false);
                // Runs only after the message to the MIVOVEX app completes; if that send throws, the
                // catch skips the rotation notice.
                NotifyRotationChange();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "ProcessDisplayChangeAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
        }

        private static void NotifyRotationChange()
        {
            // Every adapter is told about the change, because the change may have come from any of
            // them.
            var adapterList = new EscapeCall().GetGraphicsAdapters(false);
            foreach (var adapter in adapterList)
            {
                var escInterface = new EscapeCall().GetEscapeInterface(adapter.AdapterID);
                // Adapters that return no escape interface are skipped.
                escInterface?.NotifyRotationChangeToDriver();
            }
        }
    }
}
