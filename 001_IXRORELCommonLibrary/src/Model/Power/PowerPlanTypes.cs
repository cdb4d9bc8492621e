namespace IXROREL.CommonLibrary.Model.Power
{
  /// <summary>
  /// Driver plans first (PWRCONS_USER_POWER_PLAN order); the OS plan names are aliases of the
  /// driver plan they select. ActiveScheme stands for whichever plan is active.
  /// </summary>
  public enum PowerPlanTypes
  {
    BEST_POWER_SAVINGS = 0,
    BETTER_POWER_SAVINGS = 1,
    DISBALE_POWER_SAVINGS = 2,
    ActiveScheme = 3,
    Maximum_PowerSaving = BEST_POWER_SAVINGS,
    Traditional_Balanced = BETTER_POWER_SAVINGS,
    Modern_Standby = BETTER_POWER_SAVINGS,
  }
}
