using IXROREL.CommonLibrary.Logging;
using System;
using System.Globalization;

namespace MIVOVEX.ML.AGSLoader
{
	/// <summary>
	/// Static facade over LoggingServices; every entry is written under the ArgumentParser
	/// category, whichever class calls it.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// Current time formatted for log output
		/// </summary>
		private static string LogDate
		{
			// Invariant culture keeps the timestamp format stable regardless of machine locale.
			get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Log INFO fashion line
		/// </summary>
		/// <param name="message"> message to output</param>
		public static void Info(string message)
		{
			LoggingServices.Instance.WriteLine<Service.ArgumentParser>(message, LogLevel.Info);
		}

		/// <summary>
		/// Log ERROR fashion line
		/// </summary>
		/// <param name="message"> message to output</param>
		public static void Error(string message)
		{
			LoggingServices.Instance.WriteLine<Service.ArgumentParser>(message, LogLevel.Error);
		}
	}
}
