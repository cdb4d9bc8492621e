/*
 * Lists bridge request kinds with implicit values from Detect at 0 to IGLOO_SRS_STATUS at 12;
 * inserting a member renumbers those after it.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public enum AGS_IGLOO_BridgeType
    {
        Detect, 
        DetectOffline,
        ApplySettings,
        RestoreSettings,
        OptimizationActive,
        StartGame,
        RunExecutable,
        ReScan,
        AutoUpdateAssets, // To check for new assets
        GenericIGTEnable,
        GenericIGTDisable,
        IGLOO_SRS,
        IGLOO_SRS_STATUS
    }
}
