/*
 * Power source a setting applies to: mains (AC) or battery.
 */
namespace IXROREL.CommonLibrary.Model.Power
{
  public enum PowerCharge
  {
    AC = 0,
    batteryPower = 1,
  }
}
