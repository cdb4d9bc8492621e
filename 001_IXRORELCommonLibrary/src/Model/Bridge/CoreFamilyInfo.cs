/*
 * Pairs an adapter's CoreFamily with an integer ProductFamily so both can be serialized together.
 */
using System;
using IXROREL.CommonLibrary.Model.System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class CoreFamilyInfo
  {
    public CoreFamily CoreFamily { get; set; }
    public int ProductFamily { get; set; }
  }
}
