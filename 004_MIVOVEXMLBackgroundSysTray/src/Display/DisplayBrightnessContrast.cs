/*
 * Serializable pair of color-element settings, one for brightness and one for contrast.
 */
using IXROREL.CommonLibrary.Model.Display;
using System;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    [Serializable]
    public class DisplayBrightnessContrast
    {
        public DisplayColorElements Brightness { get; set; }

        public DisplayColorElements Contrast { get; set; }
    }
}
