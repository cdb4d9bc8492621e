using IXROREL.CommonLibrary.EventArg;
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
                    // The service connection is started without being awaited, so localization and
                    // the message loop start while it is still connecting.
                    Application.DoEvents();
                    SystrayAppContext.Instance.CreateTrayIcon();
                    SystrayAppContext.Instance.InitializeAppServiceConnection().ConfigureAwait(true);
                    SystrayAppContext.Instance.UpdateLocalization();
                    Application.Run(SystrayAppContext.Instance);
                }
            }
        }
    }
}
