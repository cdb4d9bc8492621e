using System;
using System.IO;

namespace AGS.CommonLib
{
   /// <summary>
   /// Detection log: each line goes, with its time and level, to AGS.log under the user's local
   /// application data folder (AGS subfolder). Logging never throws.
   /// </summary>
   public class Logger
   {
      private static readonly object Sync = new object();
      private static readonly string LogFile = Path.Combine(
         Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AGS", "AGS.log");

      protected Logger()
      {
      }

      public static void Info(string message) => Write("INFO", message);
      public static void Verbose(string message) => Write("VERBOSE", message);
      public static void Warning(string message) => Write("WARNING", message);
      public static void Error(string message) => Write("ERROR", message);

      private static void Write(string level, string message)
      {
         try
         {
            lock (Sync)
            {
               Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
               File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
         }
         catch (Exception)
         {
         }
      }
   }
}

namespace TELVIRIX.CommonLib
{
   /// <summary>
   /// The same detection log under the name some detectors import.
   /// </summary>
   public class Logger : AGS.CommonLib.Logger
   {
   }
}
