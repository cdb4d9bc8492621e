/*
 * Serializable flags reporting support, enabled state and success for a lock-display request.
 */
using System;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    [Serializable]
    public class LockDisplayData
    {
        public bool Supported { get; set; }

        public bool Enabled { get; set; }

        public bool Success { get; set; }
    }
}
