/*
 * Serializable power feature state: Power_Features holds one flag per feature plus DPST and DPS
 * details, and PowerPlanFeatures ties one such set to a power source and plan.
 */
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Power
{
  [Serializable]
  public class Power_Features
  {
    /// <summary>
    /// DPST through SLPM carry the PowerFeatureTypes names in the same order; Reserved and EPSM
    /// follow with no enum entry.
    /// </summary>
    public bool DPST { get; set; }
    public bool LACE { get; set; }
    public bool CXSR { get; set; }
    public bool FBC { get; set; }
    public bool GSV { get; set; }
    public bool DPS { get; set; }
    public bool RS { get; set; }
    public bool PSR { get; set; }
    public bool IPS { get; set; }
    public bool SS { get; set; }
    public bool DFPS { get; set; }
    public bool ADT { get; set; }
    public bool PVQC { get; set; }
    public bool DCC { get; set; }
    public bool SLPM { get; set; }
    public bool Reserved { get; set; }
    public bool EPSM { get; set; }
    /// <summary>
    /// DPSTLevel is a plain int; nothing here bounds it by NumDPSTLevels.
    /// </summary>
    public int DPSTLevel { get; set; }
    public int NumDPSTLevels { get; set; }
    public PWRDPSPARAMS DPSPARAMS { get; set; }
  }

  [Serializable]
  public class PWRDPSPARAMS
  {
    public uint BaseLowRefreshRate { get; set; }
    public uint DpsParamsReturnCode { get; set; }
    /// <summary>
    /// The list is null on a new instance, and NumOfRefreshRates is kept separately from its
    /// length.
    /// </summary>
    public List<uint> DpsRefreshRates { get; set; }
    public uint IsMFD { get; set; }
    public uint IsSupportForStaticDRRS { get; set; }
    public uint LastUserSelectedModeSetRR { get; set; }
    public uint NumOfRefreshRates { get; set; }
  }
}

namespace IXROREL.CommonLibrary.Model.Power
{
  /// <summary>
  /// Features of one power source and plan.
  /// </summary>
  [Serializable]
  public class PowerPlanFeatures
  {
    public PowerCharge PowerCharge { get; set; }
    public PowerPlanTypes PowerPlanTypes { get; set; }
    public Power_Features Features { get; set; }
  }
}
