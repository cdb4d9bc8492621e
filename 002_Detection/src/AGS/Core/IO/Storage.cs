using System;
using System.IO;

namespace AGS.Core.IO
{
   public static class Storage
   {
      /// <summary>
      /// Creates the folder when missing; failures are left to the caller's existence check.
      /// </summary>
      public static void CreateDirIfNotExists(string path)
      {
         try
         {
            if (!Directory.Exists(path))
               Directory.CreateDirectory(path);
         }
         catch (Exception e)
         {
            global::AGS.CommonLib.Logger.Error($"Cannot create {path}: {e.Message}");
         }
      }
   }
}
