/*
 * Wraps one Success flag. The parameterless constructor sets it to true, so a failure must be
 * passed explicitly.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class AppStatus
  {
    public AppStatus()
    {
      Success = true;
    }

    public AppStatus(bool status)
    {
      Success = status;
    }

    public bool Success { get; set; }
  }
}
