namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Driver Public CFPS enabled or Disable flag
    /// </summary>
    public enum CFPS_State : uint
    {
        /// <summary>
        /// Values are fixed at 0, 1 and 2 to match the driver's CFPS API.
        /// </summary>
        Disable = 0, ////! CFPS API to disable CFPS timeout implementation, apply CFPS only if panel supports VRR
        Enable = 1, ////! CFPS API to enable CFPS timeout implementation, apply CFPS only if panel supports VRR
        Auto = 2    ////! CFPS API to apply CFPS depends on pipe scaling.
    }
}
