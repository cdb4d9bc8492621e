using System;
using System.Windows.Forms;
using MIVOVEX.ML.BackgroundSysTray.Startup;

namespace MIVOVEX.ML.BackgroundSysTray
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Only the first instance runs the tray. When a later instance connects, the running
            // one re-establishes its connection to the app service.
            using (SingleInstanceApp singleInstanceApp = new SingleInstanceApp())
            {
                singleInstanceApp.SecondInstanceConnected += (sender, e) =>
                {
                    SystrayAppContext.Instance.InitializeAppServiceConnection();
                };

                if (singleInstanceApp.Initialize())
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // The message loop starts while the service connection is still connecting;
                    // localization is requested once it is open.
                    Application.DoEvents();
                    SystrayAppContext.Instance.CreateTrayIcon();
                    SystrayAppContext.Instance.InitializeAppServiceConnection().ContinueWith(t => SystrayAppContext.Instance.UpdateLocalization());
                    Application.Run(SystrayAppContext.Instance);
                    // Removes the icon now: left to its finalizer, Mono's tray icon hangs the exit.
                    SystrayAppContext.Instance.Dispose();
                }
            }
        }
    }
}
