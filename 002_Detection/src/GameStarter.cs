/*
 * Base for launchers; StartGame treats a zero StartApp result as started.
 */
using System;
using AGS.Core.Data.Database.Models;

namespace Detection
{
   internal abstract class GameStarter
   {
      public abstract IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info);
   }
}
