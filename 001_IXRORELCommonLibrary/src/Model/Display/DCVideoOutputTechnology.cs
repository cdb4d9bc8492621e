using System;

namespace IXROREL.CommonLibrary.Model.Display
{
    [Flags]
    public enum DCVideoOutputTechnology : uint
    {
        /// <summary>
        /// Although marked Flags, these are mostly sequential codes rather than bits. Other and
        /// ForceUint32 share 0xFFFFFFFF, and Hd15 is 0, so HasFlag(Hd15) is always true.
        /// </summary>
        Other = 0xFFFFFFFF,
        Hd15 = 0, ////!< VGA 15-pin connector.	480i, https://en.wikipedia.org/wiki/VGA_connector
        Svideo,       ////!< SDTV S-video connector.	Probably deprecated.	480i, https://en.wikipedia.org/wiki/S-Video
        CompositeVideo, ////!< SDTV composite video connector. 480i and 576i, https://en.wikipedia.org/wiki/Composite_video
        ComponentVideo, ////!< YPbPr HDTV / analog component video connector.	https://en.wikipedia.org/wiki/Component_video
        Dvi,                 ////!< Dual-link DVI interface.	https://en.wikipedia.org/wiki/Digital_Visual_Interface
        Hdmi,                ////!< HDMI single-link TMDS interface.	No audio, pixel clock is HDMI pixel rate (can be different than device pixel clock), Color depth is HDMI color depth. https://en.wikipedia.org/wiki/HDMI
        Lvds,                ////!< LVDS.	Bandwidth and color depth is function depending on connection parameters.
        /// <summary>
        /// Value 7 is skipped. Every explicit value from here on must be kept as written.
        /// </summary>
        DJpn = 8,      ////!< Dengen signal. Primarily (only) in Japanese legacy market.	Probably deprecated.
        Sdi = 9,       ////!< Serial Digital Interface. https://en.wikipedia.org/wiki/Serial_digital_interface
        DisplayportExternal = 10, ////!< DisplayPort external interface. pixel clock is MSA rate and can be different than device pixel clock.
        DisplayportEmbedded = 11, ////!< DisplayPort internal interface (monitor internal). pixel clock is MSA rate and can be different than device pixel clock. Natural rotation of display.
        UdiExternal = 12, ////!< Unified Display Interface external connector.
        UdiEmbedded = 13, ////!< Unified Display Interface internal interface. Natural rotation of display.
        Sdtvdongle = 14, ////!< SDTV dongle (obsolete).
        Miracast = 15, ////!< Virtual output via Miracast protocol.
        Indirect_Wired = 16, ////!< Virtual output via some form of cabled interface (Intel WiDi).
        Indirect_Virtual = 17, ////!< Virtual output via unknown interface type (Intel WiDi).
        /// <summary>
        /// Only the top bit is set, so this value is kept apart from the connector codes above.
        /// </summary>
        Internal = 0x80000000, ////!< Internal display interface type. This flag is auxilary and should be used alone without any other interface type enum value and has bit representation exclusive of any other interface type enum value (not enforceable).
        ForceUint32 = 0xFFFFFFFF,
        HD15 = Hd15,
        DVI = Dvi,
        HDMI = Hdmi,
        Displayport_External = DisplayportExternal,
        Displayport_Embedded = DisplayportEmbedded,
        Udi_Embedded = UdiEmbedded
    }
}
