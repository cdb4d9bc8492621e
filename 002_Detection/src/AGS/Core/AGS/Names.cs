namespace AGS.Core.AGS.Detection
{
   /// <summary>
   /// Detection actions, stored by number in AgsGameDetection.ActionID and in the title JSON.
   /// </summary>
   public enum ActionNames
   {
      TAddRemProg = 1,
      TSteamPath,
      TOriginPath,
      TRegKeyPath,
      TAddRemSearch,
      TUplayPath,
      TBattleNetPath,
      TEpicGamesPath,
      TWarGamingPath,
      TAppXPackage,
      TDefaultInstallPath,
      TDiscordPath,
      TGOGPath,
      TAppXPackageSearch
   }
}

namespace AGS.Core.AGS.Startup
{
   /// <summary>
   /// Ways to start a title, stored by number as a startup argument's StarterId.
   /// </summary>
   public enum StarterNames
   {
      SDefault = 1,
      SSteam,
      SOrigin,
      SUplay,
      SBattleNet,
      SEpicGame,
      SDiscord
   }
}
