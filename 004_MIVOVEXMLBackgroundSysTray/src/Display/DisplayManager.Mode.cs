using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Display;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
	public static partial class DisplayManager
	{
		/// <summary>
		/// GDI route of SetMode: applies the fields named in mode.dmFields to the device.
		/// </summary>
		public static DispModeError SetDisplayMode(String deviceName, DEVMODE mode, CDSFlags flags)
		{
			Int32 result = NativeMethods.ChangeDisplaySettingsEx(deviceName, ref mode, IntPtr.Zero, flags, IntPtr.Zero);
			if (result != NativeMethods.DISP_CHANGE_SUCCESSFUL)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDisplayMode: ChangeDisplaySettingsEx failed: " + result.ToString(), LogLevel.Error);
				return result == NativeMethods.DISP_CHANGE_BADPARAM ? DispModeError.BadParam : DispModeError.Failed;
			}
			return DispModeError.Success;
		}

		/// <summary>
		/// UIDs of the built-in panels.
		/// </summary>
		public static IEnumerable<Int32> GetInternalDisplayIDs()
		{
			return _displayAdapters.Where(x => x.monitorType == DCVideoOutputTechnology.Internal).Select(x => x.displayUID).ToList();
		}
	}
}
