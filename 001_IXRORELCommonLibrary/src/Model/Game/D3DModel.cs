namespace IXROREL.CommonLibrary.Model.Game
{
    public static class D3DModel
    {
        /// <summary>
        /// The anti-aliasing mode enum
        /// </summary>
        [System.Flags]
        public enum AntiAliasing
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            Default = ApplicationControlled
        }

        /// <summary>
        /// The anisotropic filtering mode enum
        /// </summary>
        [System.Flags]
        public enum AnisotropicFiltering
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            Default = ApplicationControlled
        }

        /// <summary>
        /// The vertical sync mode enum
        /// </summary>
        [System.Flags]
        public enum VerticalSync
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            Default = ApplicationControlled
        }
    }
}
