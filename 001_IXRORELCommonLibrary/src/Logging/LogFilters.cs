using System;

namespace IXROREL.CommonLibrary.Logging
{
    /// <summary>
    /// This is a bit mask. Each single-component flag must stay a distinct power of two so the
    /// config file can OR them together.
    /// </summary>
    [Flags]
    public enum LogFilters : uint
    {
        /// <summary>
        /// Zero means nothing is logged, and it is the default for WriteLine's filters parameter.
        /// </summary>
        None = 0, ////This should always be zero.
        InternalAll = 0xFFFFFFFF, ////All (internal use).

        // Minimum filter for all log writings. This logs all errors and some essential components at startup.
        // Some exceptional log writings are excluded from any log level defined in LogFilters and LogLevel
        ErrorsAndStartup = 0x0001, ////Log all errors and some startup components

        // Use any of these flags to filter out log writings by components or sections
        EntryExit = 0x0002, ////All functions entry and exits.
        Variables = 0x0004, ////Variables only.

        // Primary
        Home = 0x0008, ////HomePage
        Programs = 0x0010, ////ProgramsPage (gaming)
        Capture = 0x0020, ////CapturePage (not in Beta)
        ////Just Display (menu)
        DisplayGeneral = 0x0040, ////Generic features. Ex: Identify, Light, Detect, Scaling.
        DisplayColor = 0x0080, ////Color features. ex: brightness, contrast, color temperature.
        DisplayInfo = 0x0100, ////New Display Info grid.
        Video = 0x0200, ////Color pages, Dragon
        HotKeys = 0x0400, ////HotKeys features
        GPU = 0x0800, ////GraphicsInfo
        Hardware = 0x1000, ////Hardware information
        ////power
        Power = 0x2000, ////Power features
        Resources = 0x4000, ////Resource localization
        Diagnostic = 0x8000, ////Diagnostic: Records persistence, DPST Follower service, Sloth.
        License = 0x00010000, ////License agreement
        Preferences = 0x00020000, ////Preferences
        GlobalPreferences = 0x00040000, ////GlobalPreferences
        Console = 0x00080000, ////Console messages of the file operations
        ServiceBridge = 0x00100000, ////Calls through the service bridge
        Minimal = ErrorsAndStartup,

        //// Groups of filters

        //// Singly Pages
        AllHome = Home | Programs | Capture,

        AllDisplay = DisplayGeneral | DisplayColor | DisplayInfo,

        AllSystem = HotKeys | GPU | Hardware | Power,

        AllSupport = Resources | Diagnostic | License,
       
        AllPreferences = Preferences | GlobalPreferences,

        //// All
        AllComponents = 0xFFFFFFFF ^ ExtendedDebug,

        ExtendedDebug = EntryExit | Variables,
    }
}
