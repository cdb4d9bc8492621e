namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Custom-mode requests as sent to the core custom-mode library: the display UID and the mode.
    /// </summary>
    public class DisplayBasicCustomPayload
    {
        public string DisplayUID { get; set; }
        public Gen9BasicCustomMode BasicModeParams { get; set; }
    }

    public class DisplayAdvancedCustomPayload
    {
        public string DisplayUID { get; set; }
        public Gen9AdvancedCustomMode AdvancedModeParams { get; set; }
    }

    public class DisplayStandardCustomPayload
    {
        public string DisplayUID { get; set; }
        public Gen11StandardCustomMode StandardModeParams { get; set; }
    }
}
