/*
 * Starts an executable from a path and reports the outcome in a LaunchPayload instead of throwing.
 */
using System;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
	public class LaunchProcessHandler
	{
		/// <summary>
		/// Status is true only when the process at the normalized path was started.
		/// </summary>
		public LaunchPayload Launch(string strExePath)
		{
			bool isSuccess = false;
			LaunchPayload launchPayload = new LaunchPayload();
			try
			{
				if (strExePath == null)
				{
					LoggingServices.Instance.WriteLine<LaunchPayload>("Launch. Null", LogLevel.ERROR);
					throw new ArgumentNullException("strExePath");
				}
				// Collapses doubled backslashes, so a path written as C:\\Games\\x.exe becomes
				// C:\Games\x.exe.
				strExePath = strExePath.Replace(@"\\", @"\");
				// With UseShellExecute off, the path is run directly as a program, not opened
				// through file associations. A null from Process.Start counts as failure.
				isSuccess = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strExePath) { UseShellExecute = false }) != null;
			}
			catch (Exception ex)
			{
				// The ArgumentNullException for a null path also lands here, so callers get Status
				// false rather than an exception.
				LoggingServices.Instance.WriteLine<LaunchProcessHandler>("Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
				isSuccess = false;
			}
			launchPayload.Status = isSuccess;
			return launchPayload;
		}
	}
}
