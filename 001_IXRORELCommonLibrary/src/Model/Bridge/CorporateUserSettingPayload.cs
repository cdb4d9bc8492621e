/*
 * Bridge payload whose IsGamingEnabled field holds a UserModesEnum value, not a bool.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class CorporateUserSettingPayload : BaseBridgeModel
  {
    public UserModesEnum IsGamingEnabled { get; set; }
  }
}
