using IXROREL.CommonLibrary.Model.Bridge;
namespace MIVOVEX.ML.BackgroundSysTray.ServiceModel.PlatformInfo
{
    /// <summary>
    /// Platform info
    /// </summary>
    public interface IPlatformInfoService
    {
        /// <summary>
        /// Return platform id
        /// </summary>
        /// <returns>Platform id</returns>
        string GetPlatformID();

        /// <summary>
        /// Return core family info
        /// </summary>
        /// <returns>Core family info</returns>
        CoreFamilyInfo GetCoreFamilyInfo();
    }
}
