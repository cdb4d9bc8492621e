using System;
namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// IT content type
    /// </summary>
    [Flags]
    public enum ITContent
    {
        /// <summary>
        /// Disable
        /// </summary>
        Disable = 0x0000,

        /// <summary>
        /// Graphics
        /// </summary>
        Graphics = 0x0001,

        /// <summary>
        /// Photo
        /// </summary>
        Photo = 0x0002,

        /// <summary>
        /// Cinema
        /// </summary>
        Cinema = 0x0004,

        /// <summary>
        /// Game
        /// </summary>
        Game = 0x0008,

        /// <summary>
        /// Enable
        /// </summary>
        Enable = 0x0010,
    }
}
