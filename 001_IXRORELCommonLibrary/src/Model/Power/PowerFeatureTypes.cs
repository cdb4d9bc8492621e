namespace IXROREL.CommonLibrary.Model.Power
{
  /// <summary>
  /// One name per bit of the driver's power feature word, lowest bit first.
  /// </summary>
  public enum PowerFeatureTypes
  {
    DPST,
    LACE,
    CXSR,
    FBC,
    GSV,
    DPS,
    RS,
    PSR,
    IPS,
    SS,
    DFPS,
    ADT,
    PVQC,
    DCC,
    SLPM,
  }
}
