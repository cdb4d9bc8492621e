using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Represents display bezel dimensions.
    /// </summary>
    [Serializable]
    public sealed class DisplayBezelPayload
    {
        /// <summary>
        /// Gets or sets the top bezel value.
        /// </summary>
        public int TopBezel
        {
            // The edge values carry no failure marker of their own, so read Success before relying
            // on them.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bottom bezel value.
        /// </summary>
        public int BottomBezel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the right bezel value.
        /// </summary>
        public int RightBezel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the left bezel value.
        /// </summary>
        public int LeftBezel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the API call was successful.
        /// </summary>
        public bool Success
        {
            // A new instance starts with Success false and every edge zero, so a payload that was
            // never filled in reads as a failed query.
            get;
            set;
        }
    }
}
