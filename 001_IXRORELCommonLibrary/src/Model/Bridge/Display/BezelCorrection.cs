/*
 * Serializable structs describe a display collage. Each child records its index in the display
 * configuration, its horizontal and vertical tile position, and four bezel sizes. CollageType
 * selects a vertical or horizontal collage, or undoing all collages.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{

    [Serializable]
    public struct CollageBezelInfo
    {
        public int TopBezelSize;
        public int BottomBezelSize;
        public int RightBezelSize;
        public int LeftBezelSize;
    }

    [Serializable]
    public struct CollageChildInfo
    {
        public int ChildId; //// childId is Index of the child in the display config
        public int HTileLocation;
        public int VTileLocation;
        /// <summary>
        /// The bezel sizes are nested by value, so copying a CollageChildInfo copies them too.
        /// </summary>
        public CollageBezelInfo BezelInfo;
    }

    public enum CollageType
    {
        CollageVertical,
        CollageHorizontal,
        UnCollageAll,
    }
}
