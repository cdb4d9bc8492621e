using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Pixel (nearest-neighbour / integer) scaling state of an adapter; the values follow the driver's
    /// scaling states (0 = disabled).
    /// </summary>
    public enum PixelScalingMode
    {
        Disabled = 0,
        NearestNeighbour = 1,
        IntegerScaling = 2
    }

    [Serializable]
    public class PixelScalingData
    {
        public PixelScalingMode ScalingMode { get; set; }
    }
}
