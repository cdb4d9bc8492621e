/*
 * Contract for detectors: Detect fills ExecutableLocations, ConfirmDetection checks again.
 */
using System.Collections.Generic;

namespace Detection
{
    internal interface IDetector
    {
        List<string> ExecutableLocations { get; set; }
        bool Detect();
        bool ConfirmDetection();
    }
}
