/*
 * Writes the EnableScreenRecording preference as off through SystrayAppContext.Database each time
 * Invoke runs; any exception from the save is logged at ERROR and not rethrown.
 */
using System;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Logging;
using Newtonsoft.Json;

namespace MIVOVEX.ML.BackgroundSysTray.Startup
{
    class CaptureStartup
    {
		public async Task Invoke()
		{
			try
			{
				var captureEnabled = false;
				// false.ToString with InvariantCulture yields "False", which is the stored text.
				var preferencesTableRecord = new DataAccessLibrary.Model.PreferencesTable { Name = "EnableScreenRecording", Value = captureEnabled.ToString(System.Globalization.CultureInfo.InvariantCulture) };



				await SystrayAppContext.Database.SavePreferencesAsync(preferencesTableRecord);
			}
			catch (Exception)
			{
				LoggingServices.Instance.WriteLine<CaptureStartup>("Invoke Capture Settings Failed", LogLevel.ERROR);
			}
		}
	}
}
