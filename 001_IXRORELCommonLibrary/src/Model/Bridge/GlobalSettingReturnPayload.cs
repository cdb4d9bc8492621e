/*
 * Reports whether a global setting request succeeded, as a single status flag.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class GlobalSettingReturnPayload
  {
    public bool status { get; set; }
  }
}
