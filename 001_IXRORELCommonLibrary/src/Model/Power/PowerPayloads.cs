using System;
using IXROREL.CommonLibrary.Model.Bridge;

namespace IXROREL.CommonLibrary.Model.Power
{
  [Serializable]
  public class PowerResultPayload
  {
    public bool Success { get; set; }
  }

  /// <summary>
  /// The plan and power source a power setting applies to.
  /// </summary>
  [Serializable]
  public class PowerPlanPayload
  {
    public PowerPlanTypes PowerPlanTypes { get; set; }
    public PowerCharge PowerCharge { get; set; }
  }

  /// <summary>
  /// Request of the Power_* commands: the arguments of the matching PowerManager setter.
  /// </summary>
  [Serializable]
  public class PowerRequestPayload
  {
    public bool Enable { get; set; }
    public int Level { get; set; }
    public PowerPlanTypes PowerPlanTypes { get; set; }
    public PowerCharge PowerCharge { get; set; }
    public LUIDPayload AdapterID { get; set; }
    public string DisplayId { get; set; }
  }
}
