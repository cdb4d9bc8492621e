/*
 * Groups three graphics mode enums for anti-aliasing, anisotropic filtering and vertical sync
 * under one static class, each numbered 0 for off, 1 for on and 2 for application controlled.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public static class D3DModel
    {
        /// <summary>
        /// The anti-aliasing mode enum
        /// </summary>
        [global::System.Flags]
        public enum AntiAliasing
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            /// <summary>
            /// Aliases reuse existing values, so Default equals ApplicationControlled (2) and
            /// ForcedOn equals AlwaysOn (1), and comparisons cannot tell them apart.
            /// </summary>
            Default = ApplicationControlled,
            ForcedOff = AlwaysOff,
            ForcedOn = AlwaysOn
        }

        /// <summary>
        /// The anisotropic filtering mode enum
        /// </summary>
        [global::System.Flags]
        public enum AnisotropicFiltering
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            Default = ApplicationControlled,
            ForcedOff = AlwaysOff,
            ForcedOn = AlwaysOn
        }

        /// <summary>
        /// The vertical sync mode enum
        /// </summary>
        [global::System.Flags]
        public enum VerticalSync
        {
            AlwaysOff,
            AlwaysOn,
            ApplicationControlled,
            Default = ApplicationControlled
        }
    }
}
