using System;
using System.ComponentModel;
using System.Threading.Tasks;
namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    /// <summary>
    /// Default hot key
    /// </summary>
#pragma warning disable SA1602 // Enumeration items should be documented
    public enum DefaultHotKey
    {
        /// <summary>
        /// The value is the Windows Forms key code itself, so it can be cast straight back to Keys.
        /// </summary>
        [Description("F1")] OpenMIVOVEXKey = (int)System.Windows.Forms.Keys.F1,
        /// <summary>
        /// Zero is Keys.None, meaning no key is bound.
        /// </summary>
        [Description("NONE")] DefaultKey = 0
    }
#pragma warning restore SA1602 // Enumeration items should be documented
    /// <summary>
    /// Event handler for custom hot key
    /// </summary>
    /// <param name="actionID">Action id</param>
    /// <returns>Return true if handled</returns>
    public delegate Task<bool> HotKeyEventHandler(int actionID);
}
