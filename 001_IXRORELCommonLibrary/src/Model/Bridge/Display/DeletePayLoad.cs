/*
 * Sealed, serializable display payload: the type and device name go to the base constructor, and
 * the width and height are stored here as settable properties.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    [Serializable]
    public sealed class DeletePayLoad : BaseDisplaySetMode
    {
        public DeletePayLoad(DisplayPayloadType type, string deviceName, int width, int height) : base(type, deviceName)
        {
            this.Width = width;
            this.Height = height;
        }


        public int Width { get; set; }
        public int Height { get; set; }
    }
}
