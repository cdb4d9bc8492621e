using System.Drawing;

namespace MIVOVEX.ML.BackgroundSysTray.Properties
{
    /// <summary>
    /// Resources of the tray, read from the assembly. The tray icon art is absent: 64x64_systray.ico
    /// is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Icon _64x64_systray
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("MIVOVEX.ML.BackgroundSysTray.Properties.64x64_systray.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
