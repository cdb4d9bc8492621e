/*
 * Return pair of an offline flag and a package path string, set independently.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// AGS_OfflineReturnType
    /// </summary>
    public class AGS_OfflineReturnType
    {
        public bool IsOffline { get; set; }
        public string OfflinePackagePath { get; set; }
    }
}
