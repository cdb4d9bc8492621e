using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Update notification payload respresentation which can be communicated through BrokeredCommand bridge.
    /// </summary>
    [Serializable]
    public class UpdateNotificationPayload
    {
        /// <summary>
        /// An int rather than a bool, so any numeric value can cross the bridge; the shown code
        /// gives no range, so receivers should not assume only 0 or 1.
        /// </summary>
        public int ShowNotification { get; set; }
        /// <summary>
        /// Compatible Gen AI model version
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// Update request payload respresentation which can be communicated through BrokeredCommand bridge.
    /// </summary>
    [Serializable]
    public class UpdateModelRequestPayload
    {
        /// <summary>
        /// Compatible Gen AI model version
        /// </summary>
        public string Version { get; set; }
    }
}
