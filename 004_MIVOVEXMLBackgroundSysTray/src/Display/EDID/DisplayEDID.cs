/*
 * Fetches a display's 128-byte EDID base block, plus extension block 1 when the base block's
 * extension flag is set, through the driver escape interface, and turns it into a
 * GeneralInformation record for the given display ID. GetDisplayInformation resets the static
 * fields and stores the raw bytes in Data and Data2. It maps those bytes onto driver structures,
 * then reads header fields through the ReadByte, ReadInt and ReadBit helpers, which always index
 * Data. Supported modes are gathered in the shared SupportedModes list from the established,
 * standard and detailed timings of the base block. The extension adds CEA video blocks, detailed
 * descriptors and HDMI vendor-block entries, and AddSupportedMode drops invalid or duplicate
 * entries before the list is sorted. All state is static and rebuilt on every call, so the helpers
 * assume one call at a time and must run only after Data and EdidVersion are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;


using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Display;
using IXROREL.CommonLibrary.Model.Bridge.Display;

using MIVOVEX.ML.BackgroundSysTray.Display;

namespace MIVOVEX.ML.BackgroundSysTray.Display.EDID
{
    /// <summary>
    /// Apart from the static fields below, no state is kept; every helper works on whatever
    /// GetDisplayInformation loaded most recently.
    /// </summary>
    public static class DisplayEDID
    {
        /// <summary>
        /// Three established-timing bytes are scanned as eight flag bits each, so flag j of byte i
        /// maps to entry i * 8 + j of the mode table; MAX_EDID_MODES bounds that index.
        /// </summary>
        public const int NUMESTABLISHEDRATES = 3;
        public const int NUMBITSINBYTE = 8;
        public const int NUMSTDRATES = 8;
        public const int MAX_EDID_MODES = 30;
        /// <summary>
        /// A first standard-timing byte equal to 0x01 marks an unused slot, which is skipped.
        /// </summary>
        public const int UNUSED_CODE = 0x01;
        /// <summary>
        /// The low six bits of a standard timing's second byte plus 60 give the refresh rate, and
        /// its top two bits (shift by 6) pick the aspect code; the first byte plus 31, times 8,
        /// gives the width.
        /// </summary>
        public const int MASKTODECODESREFRESHRATE = 0x3F;
        public const int REFRESHRATEOFFSET = 60;
        public const int ASPECTRATIOOFFSET = 0x06;
        /// <summary>
        /// Value 31 is 0x1F, so this constant also serves as the mask that takes the five-bit
        /// payload length from a CEA data block header byte.
        /// </summary>
        public const int PIXELOFFSET = 31;
        public const int PIXELINCREMENTS = 8;
        /// <summary>
        /// Height-to-width ratios applied to a standard timing's width: 3/4, 4/5, 9/16 and 10/16.
        /// </summary>
        public const double ASPECT_RATIO3_4 = 0.75;
        public const double ASPECT_RATIO4_5 = 0.8;
        public const double ASPECT_RATIO9_16 = 0.5625;
        public const double ASPECT_RATIO10_16 = 0.625;
        /// <summary>
        /// Standard timings are stored as two-byte pairs.
        /// </summary>
        public const int NEXTRATEOFFSET = 0x02;
        /// <summary>
        /// Clears bit 7 of a short video descriptor so that only the seven-bit code is kept for the
        /// table lookup.
        /// </summary>
        public const byte MODEMASK = 0x80;
        /// <summary>
        /// Value the first byte of the extension block must hold before it is parsed as a CEA
        /// block.
        /// </summary>
        public const int Header_Check = 0x2;
        /// <summary>
        /// Highest short video code accepted; the lookup table is indexed by code minus one.
        /// </summary>
        public const int MAX_EDID_VIDEO_MODES = 107;
        /// <summary>
        /// CEA data blocks start after the four-byte extension header, whose third byte gives the
        /// offset where the detailed descriptors begin.
        /// </summary>
        public const int CEA_EDID_HEADER_SIZE = 4;
        public const byte CEA_DATABLOCK_LENGTH_MASK = 0x1f;
        /// <summary>
        /// The top three bits of a data block header are its tag and the low five its payload
        /// length; tag 2 (0x40 before shifting) marks a video block and tag 3 a vendor block.
        /// </summary>
        public const byte CEA_DATABLOCK_TAG_MASK = 0xe0;
        public const byte CEA_VENDOR_DATABLOCK = 3;
        /// <summary>
        /// Three-byte IEEE identifier, read low byte first, that marks the HDMI vendor block
        /// searched for extra 4K modes.
        /// </summary>
        public const int CEA_HDMI_IEEE_REG_ID = 0x0c03;
        /// <summary>
        /// The version and revision bytes combined little-endian, version in the low byte and
        /// revision in the high byte.
        /// </summary>
        public static int VersionEdid = 0;
        private static readonly byte[] MonitorSerialHeader = { 0x00, 0x00, 0x00, 0xFF, 0x00 };

        /// <summary>
        /// Result filled by the current call; replaced at the start of each call.
        /// </summary>
        public static DisplayEDIDPayload.GeneralInformation generalInformation;
        public static Version EdidVersion;

        /// <summary>
        /// Block 0 as parsed from Data; its extension flag decides whether block 1 is read and
        /// decoded.
        /// </summary>
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK1;
        /// <summary>
        /// Block 1 mapped onto the base-block layout; filled only when an extension exists.
        /// </summary>
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK2;
        /// <summary>
        /// Block 1 viewed as a flat extension array, read by the CEA and 4K decoders through
        /// ucEDID_Extendedblock.
        /// </summary>
        public static EDID_VERSION1_STRUCTURE_BLOCK2 oEDID_VERSION1_BLOCK2;

        /// <summary>
        /// Working list the decoders append to through AddSupportedMode; it is sorted into the
        /// result at the end.
        /// </summary>
        public static List<DisplayEDIDPayload.SupportedMode> SupportedModes;

        //This function returns the complete display property information from the given EDID structure.
        public static DisplayEDIDPayload.GeneralInformation GetDisplayInformation(int displayId)
        {
            try
            {
                // All static state is replaced first so that nothing from a previously decoded
                // display leaks into this one.
                SupportedModes = new List<DisplayEDIDPayload.SupportedMode>();
                generalInformation = new DisplayEDIDPayload.GeneralInformation();
                oEDID_VERSION1_STRUCTURE_BLOCK1 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_STRUCTURE_BLOCK2 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_BLOCK2 = new EDID_VERSION1_STRUCTURE_BLOCK2();
                generalInformation.DisplayId = displayId;
                DisplayAdapter startupDisplay = DisplayManager.GetDisplayAdapter(displayId);
                generalInformation.IntelAdapter = startupDisplay.intelAdapter;
                // For a non-Intel adapter the result carries only DisplayId and IntelAdapter set
                // to false, and no EDID is read.
                if (!startupDisplay.intelAdapter)
                    return generalInformation;
                generalInformation.ConnectorType = startupDisplay.monitorType;
                EscapeCall escInterface = EscapeCall.GetEscapeInterface();
                // One EDID block is 128 bytes; if GetEDID cannot read, the buffer stays all zero
                // and is decoded as such.
                byte[] edid = new byte[128];
                GetEDID(displayId.ToString(CultureInfo.InvariantCulture), 0, ref edid);
                // Data must be set before any ReadByte, ReadBit or ReadInt call, because those
                // helpers index it directly.
                Data = edid;
                oEDID_VERSION1_STRUCTURE_BLOCK1 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(edid);
                // Example: version byte 1 and revision byte 3 give 0x0301, that is 769, on a
                // little-endian machine.
                VersionEdid = BitConverter.ToInt16(oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion, 0);
                byte[] edid2 = new byte[128];
                // A nonzero extension count means at least one extension block exists; only block
                // 1 is fetched.
                if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                {
                    GetEDID(displayId.ToString(CultureInfo.InvariantCulture), 1, ref edid2);
                    Data2 = edid2;
                    oEDID_VERSION1_STRUCTURE_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(edid2);
                    // The same bytes are mapped twice: once with the base-block layout and once as
                    // the flat extension array used by the CEA decoders.
                    oEDID_VERSION1_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE_BLOCK2>.GetStructure(edid2);
                }

                //Full EDID
                    generalInformation.FullEDID = GetEdidRawData();

                // The serial string comes from a display descriptor in block 0 tagged 0xFF, and is
                // empty when none is found.
                generalInformation.SerialNo = GetSerialNo(oEDID_VERSION1_STRUCTURE_BLOCK1);

                //Display Type
                {
                    // Bit 7 of byte 20, the video input definition, is set for digital inputs.
                    generalInformation.DisplayType = ReadBit(20, 7) ? DisplayEDIDPayload.DisplayType.Digital : DisplayEDIDPayload.DisplayType.Analog;
                }

                //DDC2 Protocol support
                generalInformation.DDC2Protocol = true;

                //Gamma
                {
                    //Get Gamma (for analog displays only - 0x17)
                    // Byte 23 stores gamma times 100 minus 100, so a stored 120 gives (120 + 100)
                    // / 100 = 2.2.
                    generalInformation.Gamma = (ReadByte(23) + 100) / 100.0;
                }

                // Bytes 21 and 22 hold the screen size in centimetres; multiplying by 0.393701
                // gives inches, so 53 cm becomes 20.87.
                generalInformation.HorizontalSize = Math.Round(ReadByte(21) * 0.393701, 2);
                generalInformation.VerticalSize = Math.Round(ReadByte(22) * 0.393701, 2);

                // Bits 7, 6 and 5 of feature byte 24 flag standby, suspend and active-off power
                // modes.
                generalInformation.DPMSStandby_Supported = ReadBit(24, 7);
                generalInformation.DPMSSuspend_Supported = ReadBit(24, 6);
                generalInformation.DPMSActiveOff_Supported = ReadBit(24, 5);

                generalInformation.DisplayName = startupDisplay.moitorName;

                ConnectorFeatures connectorFeatures = new ConnectorFeatures();
                // The adaptive-sync range comes from the driver connector query, not from the EDID
                // bytes, and the refresh limits are copied, truncated to int, only when support is
                // reported.
                DisplayConnector.GetAdaptiveSyncInfo(displayId, ref connectorFeatures.adaptiveSync);
                generalInformation.AdaptiveSyncInfo = new DisplayEDIDPayload.AdaptiveSyncInfo();
                generalInformation.AdaptiveSyncInfo.Supported = connectorFeatures.adaptiveSync.Supported;
                if (generalInformation.AdaptiveSyncInfo.Supported)
                {
                    generalInformation.AdaptiveSyncInfo.MaxRefreshRate = (int)connectorFeatures.adaptiveSync.MaxRefreshRate;
                    generalInformation.AdaptiveSyncInfo.MinRefreshRate = (int)connectorFeatures.adaptiveSync.MinRefreshRate;
                }


                // Bytes 18 and 19 are the EDID version and revision. GetBaseModes and
                // GetCEAExtendedModes decode only when the major version is 1, so this must run
                // before them.
                EdidVersion = new Version(ReadByte(18), ReadByte(19));

                // Base-block modes are decoded first and extension modes second; AddSupportedMode
                // drops any extension mode that repeats one already stored.
                GetBaseModes();

                if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                {
                    GetCEAExtendedModes();
                }

                generalInformation.SupportedModes = new List<DisplayEDIDPayload.SupportedMode>();
                // Sorted by width, then height, then refresh rate: 1280x720@60 precedes
                // 1280x1024@60, and 1920x1080@50 precedes 1920x1080@60.
                generalInformation.SupportedModes = SupportedModes.OrderBy(order => order.Width).ThenBy(order => order.Height).ThenBy(order => order.RefreshRate).ToList();

                EscapeCall Call = EscapeCall.GetEscapeInterface();
                HDCPConstants hdcp = default(HDCPConstants);
                // HDCP state is requested from the driver separately; HDCPEnabled keeps its
                // default unless the call returns Success.
                NativeMethods.NTStatus ntStatus = Call.GetDisplayHDCPInfo((uint)displayId, ref hdcp);
                if(ntStatus == NativeMethods.NTStatus.Success)
                {
                    generalInformation.HDCPEnabled = hdcp;
                }
            }
            catch(Exception er)
            {
                // Any failure is logged, and the result filled so far is returned instead of an
                // exception.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayInformation. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            return generalInformation;
        }

        /// <summary>
        /// Raw base block read by every byte helper and by GetEdidRawData; ReadBytes throws when a
        /// range runs past its end.
        /// </summary>
        public static byte[] Data { get; set; }

        /// <summary>
        /// Raw extension block 1, set only when the base block reports an extension, which is also
        /// the only case in which GetEdidRawData reads it.
        /// </summary>
        public static byte[] Data2 { get; set; }

        /// <summary>
        /// Reads one 128-byte EDID block, with blockNum 0 as the base block, for the display whose
        /// ID is passed as text, through the driver escape interface.
        /// </summary>
        public static NativeMethods.NTStatus GetEDID(string displayUID, uint blockNum, ref byte[] edid)
        {
            NativeMethods.NTStatus stat = NativeMethods.NTStatus.Success;
            try
            {
                EscapeCall escInterface = EscapeCall.GetEscapeInterface();
                int uid = DisplayManager.IsDisplayIDValid(displayUID);
                // IsDisplayIDValid returns -1 for an unknown ID; then no driver call is made, edid
                // keeps its contents and the status stays Success.
                if (uid != DisplayManager.InvalidDisplayID)
                {
                    // The driver fills edid in place.
                    stat = escInterface.GetEDID(uid, blockNum, ref edid);
                }
            }
            catch (Exception er)
            {
                // Exceptions are logged, and the last status is returned, which is Success if the
                // driver call never completed.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetEDID. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            return stat;
        }

        /// <summary>
        /// Indexes the base block only; extension bytes are never reached through these helpers.
        /// </summary>
        public static byte ReadByte(int bytesOffset)
        {
            return Data[bytesOffset];
        }
        /// <summary>
        /// Extracts bitCounts bits, up to 64, starting at bit bitsOffset of byte bytesOffset,
        /// taking bytes least significant first.
        /// </summary>
        public static ulong ReadInt(int bytesOffset, int bitsOffset, int bitCounts)
        {
            if (bitsOffset >= 8)
            {
                bytesOffset = bitsOffset / 8;
                bitsOffset = bitsOffset % 8;
            }
            // Only ceil(bitCounts / 8) bytes are read, so bits beyond those bytes come back as
            // zero; ReadBit reads a single byte.
            byte[] bytes = ReadBytes(bytesOffset, (int)Math.Ceiling(bitCounts / 8.0));

            // Padding to eight bytes lets the two 32-bit halves below be assembled without bounds
            // checks, and the added bytes are zero.
            Array.Resize(ref bytes, 8);
            uint l = (uint)(bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24));
            uint m = (uint)(bytes[4] | (bytes[5] << 8) | (bytes[6] << 16) | (bytes[7] << 24));

            // The eight bytes form a little-endian 64-bit value.
            ulong n = ((ulong)m << 32) | l;
            if (bitsOffset > 0)
                n >>= bitsOffset;
            bitCounts = 64 - bitCounts;
            // Shifting left and then right by 64 - bitCounts clears everything above the requested
            // width. Example: ReadBit(20, 7) on byte 0x80 gives 0x80 >> 7 = 1, and shifting by 63
            // both ways keeps that 1.
            n = (n << bitCounts) >> bitCounts;

            return n;
        }
        public static byte[] ReadBytes(int bytesOffset, int bytesCount)
        {
            var result = new byte[bytesCount];
            // Array.Copy throws when bytesOffset + bytesCount exceeds the length of Data, and the
            // callers' catch blocks log it.
            Array.Copy(Data, bytesOffset, result, 0, bytesCount);
            return result;
        }
        /// <summary>
        /// True when bit bitsOffset (0 is least significant) of byte bytesOffset is set.
        /// </summary>
        public static bool ReadBit(int bytesOffset, int bitsOffset)
        {
            return ReadInt(bytesOffset, bitsOffset, 1) != 0;
        }
        /// <summary>
        /// Searches detailed descriptors 2, 3 and 4 of block 0, which start 18, 36 and 54 bytes
        /// into ucEDID_DetailedRates, for one whose first five bytes are 00 00 00 FF 00. The first
        /// match wins, and descriptor 1 is never examined.
        /// </summary>
        private static string GetSerialNo(EDID_VERSION1_STRUCTURE edidInfo)
        {
            StringBuilder edidString = new System.Text.StringBuilder();
            if (edidInfo.ucEDID_DetailedRates[18] == 0 && edidInfo.ucEDID_DetailedRates[19] == 0 &&
                edidInfo.ucEDID_DetailedRates[20] == 0 && edidInfo.ucEDID_DetailedRates[21] == 0xFF && edidInfo.ucEDID_DetailedRates[22] == 0)
            {
                // The 13 bytes after the five-byte header are the text; newlines and bytes of 0x80
                // or above are skipped, while spaces stay in the result.
                for (int j = 23; j < 36; j++)
                {
                    char letter = Convert.ToChar(edidInfo.ucEDID_DetailedRates[j], CultureInfo.InvariantCulture);
                    if (letter != '\n' && letter < 0x80)
                        edidString.Append(letter);
                }
            }
            else if (edidInfo.ucEDID_DetailedRates[36] == 0 && edidInfo.ucEDID_DetailedRates[37] == 0 &&
                edidInfo.ucEDID_DetailedRates[38] == 0 && edidInfo.ucEDID_DetailedRates[39] == 0xFF && edidInfo.ucEDID_DetailedRates[40] == 0)
            {
                // Same copy for the third descriptor, bytes 41 to 53.
                for (int j = 41; j < 54; j++)
                {
                    char letter = Convert.ToChar(edidInfo.ucEDID_DetailedRates[j], CultureInfo.InvariantCulture);
                    if (letter != '\n' && letter < 0x80)
                        edidString.Append(letter);
                }
            }
            else if (edidInfo.ucEDID_DetailedRates[54] == 0 && edidInfo.ucEDID_DetailedRates[55] == 0 &&
                edidInfo.ucEDID_DetailedRates[56] == 0 && edidInfo.ucEDID_DetailedRates[57] == 0xFF && edidInfo.ucEDID_DetailedRates[58] == 0)
            {
                // Same copy for the fourth descriptor, bytes 59 to 71.
                for (int j = 59; j < 72; j++)
                {
                    char letter = Convert.ToChar(edidInfo.ucEDID_DetailedRates[j], CultureInfo.InvariantCulture);
                    if (letter != '\n' && letter < 0x80)
                        edidString.Append(letter);
                }
            }
            // Empty when no descriptor carries the serial tag.
            return edidString.ToString();
        }

        /// <summary>
        /// Adding non duplicate supported modes
        /// </summary>
        private static void AddSupportedMode(DisplayEDIDPayload.SupportedMode mode)
        {
            // A mode with zero width, height or refresh rate, as produced from an empty
            // descriptor, is never stored.
            bool isModeValid = mode.Height != 0 && mode.Width != 0 && mode.RefreshRate != 0;
            // Duplicates are matched on all four fields, so the interlaced and progressive forms
            // of one resolution and rate are both kept.
            bool isExists = SupportedModes.Exists(x => x.Height == mode.Height && x.Width == mode.Width && x.RefreshRate == mode.RefreshRate && x.bInterlaced == mode.bInterlaced);
            // Modes whose scan order is left undefined are rejected; every decoder here sets
            // interlaced or not interlaced explicitly.
            if (!isExists && isModeValid &&
                mode.bInterlaced != SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_DEFINED)
                SupportedModes.Add(mode);
        }

        /// <summary>
        /// gets base tmong
        /// </summary>
        private static void GetBaseModes()
        {
            // Decodes the mode sources of block 0 in two passes: established timing bits first,
            // then one loop that handles the eight standard timings and the detailed descriptors
            // together.
            try
            {
                int i;
                int Mask;/* Mask used for decoding*/
                // Only EDID 1.x layouts are decoded; any other major version leaves the list
                // untouched.
                if (EdidVersion.Major == 1)
                {
                    DisplayEDIDConstants.EDID_MODE edid_mode = new DisplayEDIDConstants.EDID_MODE();
                    for (i = 0; i < NUMESTABLISHEDRATES; i++)
                    {
                        // Bits are tested from the most significant down, so bit 7 of byte 0 is
                        // table entry 0 and bit 0 of byte 1 is entry 15.
                        Mask = 0x80; //Initially set this bit.It is always the first bit of EstablishedRates.
                        int maxRate, j;
                        maxRate = i * NUMSTDRATES;
                        for (j = 0; j < NUMSTDRATES; j++)
                        {	// examine each bit of the established rates 
                            //if 1 then the mode is supported.
                            if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EstablishedRates[i] & Mask) != 0)
                            {
                                /*Copy information only for the supported modes.*/
                                if (j + maxRate < MAX_EDID_MODES)
                                    edid_mode = DisplayEDIDConstants.EDID_MODES[j + maxRate];

                                // The table entry supplies width, height and refresh rate as
                                // stored; nothing is computed here.
                                DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                                {
                                    Height = edid_mode.Height,
                                    Width = edid_mode.Width,
                                    RefreshRate = edid_mode.RefreshRate
                                };
                                // Interlace flag 1 maps to interlaced and any other value to
                                // progressive, so every mode passed on has a defined scan order.
                                if (edid_mode.InterlacedFlag == 1)
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED;
                                }
                                else
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED;
                                }
                                AddSupportedMode(supported_mode);
                            }
                            Mask >>= 1;
                            // For byte 2, setting j to 8 ends the inner loop after its first pass,
                            // so only entry 16 comes from that byte.
                            if (i == 2) // only the first bit of the third established rates byte is examined.
                                j = 8;
                        }
                    }
                    int s;
                    int l;
                    int End;
                    s = 0;
                    /*Initialize Variables */
                    End = 0;
                    // Each pass handles standard timing i and detailed descriptor i together; s
                    // walks the standard timing pairs two bytes at a time.
                    for (i = 0; i < NUMSTDRATES; i++)
                    {
                        short TempVar;
                        // The first byte of a pair is width / 8 - 31; a value of 0x01 marks an
                        // unused slot.
                        TempVar = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[s];
                        if (TempVar != UNUSED_CODE)
                        { /*If standard rates is not defined this also*/
/* Decode the Refresh rate using the offset and mask */
                            edid_mode.RefreshRate = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[s + 1] & MASKTODECODESREFRESHRATE) + REFRESHRATEOFFSET);
                            int iTemp;
                            // Example for second byte 0x40: the top two bits give aspect code 1,
                            // and the low six bits give 0 + 60 = 60 Hz.
                            iTemp = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[s + 1] >> ASPECTRATIOOFFSET;
                            /*Decode the Aspect using offset */

/*Decode the Width using the offset and mask */
                            edid_mode.Width = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[s] + PIXELOFFSET) * PIXELINCREMENTS);	/*the calculations from the edid standard.*/
                            // Height follows from the width and aspect code. Example: first byte
                            // 0x81 (129) gives (129 + 31) * 8 = 1280, and code 2 gives 1280 * 0.8
                            // = 1024.
                            switch (iTemp)
                            {
                                case 0:
                                    // Code 0 means 1:1 for EDID revisions below 3 and 16:10 from
                                    // revision 3 on, using the revision byte of the version field.
                                    if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion[1] < 3)
                                        edid_mode.Height = edid_mode.Width;
                                    else
                                        edid_mode.Height = (short)(edid_mode.Width * ASPECT_RATIO10_16);
                                    break;
                                case 1:
                                    edid_mode.Height = (short)(edid_mode.Width * ASPECT_RATIO3_4);
                                    break;
                                case 2:
                                    edid_mode.Height = (short)(edid_mode.Width * ASPECT_RATIO4_5);
                                    break;
                                case 3:
                                    edid_mode.Height = (short)(edid_mode.Width * ASPECT_RATIO9_16);
                                    break;
                            }

                            if (edid_mode.Width != 0 && edid_mode.Height != 0 && edid_mode.RefreshRate != 0)
                            {
                                DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                                {
                                    Height = edid_mode.Height,
                                    Width = edid_mode.Width,
                                    RefreshRate = edid_mode.RefreshRate
                                };
                                if (edid_mode.InterlacedFlag == 1)
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED;
                                }
                                else
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED;
                                }
                                AddSupportedMode(supported_mode);
                            }
                        }
                        s += NEXTRATEOFFSET;

                        // Detailed descriptors are 18 bytes each; descriptor i is considered only
                        // when its first byte lies inside ucEDID_DetailedRates.
                        End = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates.Length / 1;/*Next Pair of Values*/
                        if (End > (i * 18))
                        {/* DetailedRates are from  54 to 125, of this 1-4 blocks are surely there and also validated. */
                            // A zero pixel clock in the first two bytes marks a display
                            // descriptor, such as the serial number, rather than a timing, so it
                            // is skipped.
                            if (!((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[i * 18]) == 0 && (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[(i * 18) + 1]) == 0))
                            {
                                DisplayEDIDConstants.EDID_MODE detailedrate = new DisplayEDIDConstants.EDID_MODE();
                                byte[] DetailedCEARates = new byte[18];
                                // The 18 bytes are copied into their own buffer so the structure
                                // mapper sees exactly one descriptor.
                                for (l = 0; l < 18; l++)
                                {/* Copy the contents from the DetailedRates to another buffer which is the size of the CEA structure */
                                    DetailedCEARates[l] = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[(i * 18) + l];
                                }

                                // GetModeFromDTDMode turns the mapped descriptor into width,
                                // height, refresh rate and interlace flag.
                                DTDMODE_STRUCTURE oDTDMODE_STRUCTURE = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(DetailedCEARates);
                                detailedrate = GetModeFromDTDMode(oDTDMODE_STRUCTURE);
                                // When the size decodes but the refresh rate does not, 60 Hz is
                                // assumed.
                                if (detailedrate.Height != 0 && detailedrate.Width != 0 && detailedrate.RefreshRate <= 0)//Added for extra modes(Only For LDDM)
                                    detailedrate.RefreshRate = REFRESHRATEOFFSET;

                                DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                                {
                                    Height = detailedrate.Height,
                                    Width = detailedrate.Width,
                                    RefreshRate = detailedrate.RefreshRate
                                };
                                if (detailedrate.InterlacedFlag == 1)
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED;
                                }
                                else
                                {
                                    supported_mode.bInterlaced = SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED;
                                }
                                AddSupportedMode(supported_mode);
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // Exceptions here are logged, and the modes added so far remain in SupportedModes.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetBaseModes. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// gets CEA Extended Modes
        /// </summary>
        private static void GetCEAExtendedModes()
        {
            // Decodes extension block 1 when it is a CEA block: short video descriptors from the
            // video data blocks, then the detailed descriptors, then the HDMI vendor-block modes.
            try
            {
                int Bytecount = 0;
                if (EdidVersion.Major == 1)
                {
                    DisplayEDIDConstants.EDID_MODE edid_mode = new DisplayEDIDConstants.EDID_MODE();
                    // Byte 0 of a CEA extension is its tag, 2; other extension types go straight
                    // to the HDMI scan below.
                    if (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[0] == Header_Check)
                    {
                        // Byte 2 is the offset of the first detailed descriptor, which is also
                        // where the data block collection ends.
                        Bytecount = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[2]; //In case of Vega Displayport device.
                        // Data blocks are present only from CEA revision 3, which is stored in
                        // byte 1.
                        if (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[1] >= 3)
                        {
                            int i;
                            int length;
                            // Each pass starts with i on a block header; the payload length is
                            // added here and the loop adds one more, landing on the next header.
                            // Example: header 0x45 at offset 4 is a video block with payload at 5
                            // to 9, and the next header is at 10.
                            for (i = CEA_EDID_HEADER_SIZE; i < Bytecount; i++)
                            {
                                // Tag bits equal to 0x40 are tag 2, a video data block.
                                if ((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_TAG_MASK) == 0x40)
                                {
                                    length = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_LENGTH_MASK;
                                    // The short video descriptors follow the header byte, and the
                                    // call adds their modes directly to SupportedModes.
                                    GetModeFromShortVideoDescriptor(i, length);
                                    i += length;
                                }
                                else
                                {
                                    i += oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_LENGTH_MASK;
                                }
                            }


                        }
                        // Detailed descriptors are read 18 bytes at a time while their start
                        // offset is below 110; starting at 20, that gives offsets 20, 38, 56, 74
                        // and 92, and the last one ends at byte 109.
                        while (Bytecount < 110)
                        {
                            DisplayEDIDConstants.EDID_MODE getmode = new DisplayEDIDConstants.EDID_MODE();
                            byte[] detailedarray = new byte[18];
                            for (int i = 0; i < 18; i++)
                                detailedarray[i] = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[Bytecount + i];
                            DTDMODE_STRUCTURE oDTDMODE_STRUCTURE = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(detailedarray);
                            getmode = GetModeFromDTDMode(oDTDMODE_STRUCTURE);
                            // Only an exact zero refresh rate is replaced by 60 Hz here; empty
                            // padding descriptors decode to a zero size and are dropped by
                            // AddSupportedMode.
                            if (getmode.Height != 0 && getmode.Width != 0 && getmode.RefreshRate == 0)//Added for extra modes(Only For LDDM)
                                getmode.RefreshRate = REFRESHRATEOFFSET;

                            DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                            {
                                Height = getmode.Height,
                                Width = getmode.Width,
                                RefreshRate = getmode.RefreshRate,
                                bInterlaced = getmode.InterlacedFlag == 1 ? SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED : SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED
                            };
                            AddSupportedMode(supported_mode);
                            Bytecount = Bytecount + 18;
                        }
                    }
                }
                // The HDMI vendor-block scan runs whenever no exception occurred earlier, whether
                // or not the tag and version checks above passed.
                GetCEAExtendedModes4K2K();
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCEAExtendedModes. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
        }
        /// <summary>
        /// gets mode from  DTD structure
        /// </summary>
        private static DisplayEDIDConstants.EDID_MODE GetModeFromDTDMode(DTDMODE_STRUCTURE dtdMode)
        {
            DisplayEDIDConstants.EDID_MODE getMode = new DisplayEDIDConstants.EDID_MODE();
            try
            {
                // Active pixel counts are 12-bit: the upper nibble of the shared high byte
                // supplies bits 8 to 11 and the low byte bits 0 to 7. Example: high byte 0x71 and
                // low byte 0x80 give (7 << 8) | 0x80 = 1920.
                int HA = ((dtdMode.ucHAHBL_high >> 4) << 8) | (dtdMode.ucHA_low);
                int VA = ((dtdMode.ucVAVBL_high >> 4) << 8) | (dtdMode.ucVA_low);
                // hTotal and vTotal hold the total line and frame lengths: the blanking from the
                // lower nibble and its low byte, plus the active size. Example: high byte 0x71
                // with blank low byte 0x18 gives 0x118 = 280, so the total is 2200; 1080 active
                // lines with 45 blank give 1125.
                int hTotal = (((dtdMode.ucHAHBL_high & 0xF) << 8) | (dtdMode.ucHBL_low)) + HA;
                int vTotal = (((dtdMode.ucVAVBL_high & 0xF) << 8) | (dtdMode.ucVBL_low)) + VA;
                // wPixelClock is in units of 10 kHz, so multiplying by 10000 gives hertz: 14850 *
                // 10000 / (2200 * 1125) = 60.0 Hz.
                double dRefreshRate = ((dtdMode.wPixelClock * 10000) / (double)(hTotal * vTotal));
                getMode.Width = (short)HA;
                getMode.Height = (short)VA;
                // Bit 7 of the flags byte marks an interlaced timing, whose vertical active count
                // is per field, so the height is doubled.
                getMode.InterlacedFlag = ((dtdMode.ucFlags) & (0x80)) >> 7;
                double dr = 0;
                if (getMode.InterlacedFlag == 1)
                {
                    getMode.Height = (short)(getMode.Height * 2);
                }
                // A zero total makes the division give infinity or NaN rather than throw, so the
                // rate is taken only when both totals are nonzero; otherwise RefreshRate stays 0.
                if (hTotal != 0 && vTotal != 0 && dRefreshRate != 0)
                {
                    // The fraction decides the rounding: above 0.5 rounds up, 0.5 or below
                    // truncates, so 59.94 becomes 60 and 50.5 becomes 50.
                    dr = (dRefreshRate - (short)dRefreshRate);
                    if (dr > 0.5) dRefreshRate = (short)(dRefreshRate + 1);
                    getMode.RefreshRate = (short)dRefreshRate;
                }
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetModeFromDTDMode. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            // Returns the mode built so far, even after a logged exception.
            return getMode;
        }

        /// <summary>
        /// gets mode from short video descriptor
        /// </summary>
        private static DisplayEDIDConstants.EDID_MODE GetModeFromShortVideoDescriptor(int index, int length)
        {
            DisplayEDIDConstants.EDID_MODE getmode = new DisplayEDIDConstants.EDID_MODE();
            try
            {
                short video_mode;
                // Each of the length bytes after the header at index is one short video
                // descriptor; index is incremented first, so the header itself is skipped.
                while (length > 0)
                {
                    ++index;
                    video_mode = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index];
#pragma warning disable CS0675 // Bitwise-or operator used on a sign-extended operand
#pragma warning disable CS0675 // Bitwise-or operator used on a sign-extended operand
                    // Clearing bit 7 leaves the code: 0x90 becomes 0x10, that is 16.
                    video_mode &= ~MODEMASK;
#pragma warning restore CS0675 // Bitwise-or operator used on a sign-extended operand
#pragma warning restore CS0675 // Bitwise-or operator used on a sign-extended operand
                    // Codes 1 to 107 are looked up at table position code - 1; a code of 0 or
                    // above 107 adds nothing.
                    if (video_mode > 0 && video_mode <= MAX_EDID_VIDEO_MODES)
                    {
                        var modeList = GetPRMaskModes(video_mode - 1);
                        foreach (DisplayEDIDConstants.EDID_MODE mode in modeList)
                        {
                            DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                            {
                                Height = mode.Height,
                                Width = mode.Width,
                                RefreshRate = mode.RefreshRate,
                                bInterlaced = mode.InterlacedFlag == 1 ? SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED : SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED
                            };
                            AddSupportedMode(supported_mode);
                        }
                    }
                    --length;
                }
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetModeFromShortVideoDescriptor. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            return getmode;
        }

        /// <summary>
        /// gets CEA extended modes for 4k2k
        /// </summary>
        private static void GetCEAExtendedModes4K2K()
        {
            try
            {
                DisplayEDIDConstants.EDIDVIDEOMODE f4kx2KModes = new DisplayEDIDConstants.EDIDVIDEOMODE();
                int dCount;
                int dLength = 0;
                int i = 0;
                int ieeeRegId = 0;
                long hdmiVicCount = 0;
                byte offset;
                // Byte 2 of the extension bounds the data block collection; with 4 or less there
                // are no blocks to scan.
                int dTotalCount = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[2];
                if (dTotalCount > CEA_EDID_HEADER_SIZE)
                {
                    dCount = dTotalCount - CEA_EDID_HEADER_SIZE;
                    i = CEA_EDID_HEADER_SIZE;
                    // dCount is the number of collection bytes left; each block uses its header
                    // plus dLength payload bytes.
                    while (dCount > 0)
                    {
                        // The low five bits of the header are the payload length.
                        dLength = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_LENGTH_MASK;
                        // Tag 3, shifted down from the top three bits, is a vendor-specific block.
                        if (((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_TAG_MASK) >> 5) == CEA_VENDOR_DATABLOCK)
                        {
                            i += 1;
                            // The three bytes after the header form the IEEE identifier, least
                            // significant byte first; i now points at its first byte.
                            ieeeRegId = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 2] << 16);
                            ieeeRegId |= (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 1] << 8);
                            ieeeRegId |= oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i];
                            if (CEA_HDMI_IEEE_REG_ID == ieeeRegId)
                            {
                                // The flags byte checked next is payload byte i + 7, and it counts
                                // only when the payload is longer than 7 bytes.
                                bool bChkLen = dLength > 7;
                                byte hdmiFlags = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 7];
                                // Bit 5 of that byte says extended HDMI video data follows; bits 7
                                // and 6 say whether two optional latency byte pairs come first,
                                // which moves the length byte from i + 9 to i + 11 or i + 13.
                                if (bChkLen && ((hdmiFlags & (1 << 5)) != 0))
                                {
                                    if ((hdmiFlags & (1 << 7)) != 0)
                                    {
                                        if ((hdmiFlags & (1 << 6)) != 0)
                                        {
                                            // The count of HDMI video codes is the top three bits
                                            // of the length byte, so 0 to 7, and the codes start
                                            // on the byte after it.
                                            hdmiVicCount = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 13] & 0xE0) >> 5;
                                            offset = 14;
                                        }
                                        else
                                        {
                                            hdmiVicCount = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 11] & 0xE0) >> 5;
                                            offset = 12;
                                        }
                                    }
                                    else
                                    {
                                        hdmiVicCount = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + 9] & 0xE0) >> 5;
                                        offset = 10;
                                    }
                                    // Each code byte is matched against the 4K table; unknown
                                    // codes give a zero width and are skipped.
                                    for (int c4kModes = 0; c4kModes < hdmiVicCount; c4kModes++)
                                    {
                                        f4kx2KModes = Get_4Kx2KModes((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i + offset + c4kModes]));

                                        if (f4kx2KModes.TimingInfo.Width > 0)
                                        {
                                            DisplayEDIDConstants.EDID_MODE cea4kx2kmode = new DisplayEDIDConstants.EDID_MODE();
                                            cea4kx2kmode.Width = f4kx2KModes.TimingInfo.Width;
                                            cea4kx2kmode.Height = f4kx2KModes.TimingInfo.Height;
                                            cea4kx2kmode.RefreshRate = f4kx2KModes.TimingInfo.RefreshRate;
                                            cea4kx2kmode.InterlacedFlag = f4kx2KModes.TimingInfo.InterlacedFlag;

                                            DisplayEDIDPayload.SupportedMode supported_mode = new DisplayEDIDPayload.SupportedMode
                                            {
                                                Height = cea4kx2kmode.Height,
                                                Width = cea4kx2kmode.Width,
                                                RefreshRate = cea4kx2kmode.RefreshRate,
                                                bInterlaced = f4kx2KModes.TimingInfo.InterlacedFlag == 1 ? SCAN_LINE_ORDER.LINE_SCAN_ORDER_INTERLACED : SCAN_LINE_ORDER.LINE_SCAN_ORDER_NOT_INTERLACED
                                            };
                                            AddSupportedMode(supported_mode);
                                        }
                                    }
                                }
                            }
                            i -= 1;
                        }
                        // Moves past this block's header and payload to the next header.
                        dCount -= (dLength + 1);
                        i += (dLength + 1);
                    }
                }
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCEAExtendedModes4K2K. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// gets 4kx2K monitor modes.
        /// </summary>
        private static DisplayEDIDConstants.EDIDVIDEOMODE Get_4Kx2KModes(long ulVICIndex)
        {
            // Linear search of the first four entries of the 4K table by their indexTable value.
            DisplayEDIDConstants.EDIDVIDEOMODE vidmodes = new DisplayEDIDConstants.EDIDVIDEOMODE();
            try
            {
                int i;
                for (i = 0; i < 4; i++)
                {
                    if (ulVICIndex == DisplayEDIDConstants.EDIDV1VideoModes4K[i].indexTable)
                    {
                        vidmodes.TimingInfo = DisplayEDIDConstants.EDIDV1VideoModes4K[i].TimingInfo;
                        break;
                    }
                }
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("Get_4Kx2KModes. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            // When nothing matches, vidmodes stays as constructed, and the caller keeps only
            // results with a positive width.
            return vidmodes;
        }
        /// <summary>
        /// Expands the video mode table entry at position mode (code - 1) according to its prMask.
        /// Masks 0x1, 0xA and any unlisted value give the full width, 0x2 gives half width only,
        /// 0xC gives full and half, and 0x8 gives full, half and quarter width. Height, refresh
        /// rate and interlace flag are always copied unchanged.
        /// </summary>
        private static List<DisplayEDIDConstants.EDID_MODE> GetPRMaskModes(int mode)
        {
            List<DisplayEDIDConstants.EDID_MODE> modeList = new List<DisplayEDIDConstants.EDID_MODE>();
            try
            {
                // An index outside the table throws, which is logged and leaves the list empty.
                var prMask = DisplayEDIDConstants.EDIDVIDEOMODES[mode].prMask;
                switch (prMask)
                {
                    case 0x1:
                        DisplayEDIDConstants.EDID_MODE E0;
                        E0 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E0);
                        break;
                    case 0xC:
                        DisplayEDIDConstants.EDID_MODE E1;
                        E1 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };                                
                        modeList.Add(E1);
                        DisplayEDIDConstants.EDID_MODE E2;
                        // Example: a 2880-pixel entry also yields a 1440-pixel mode.
                        E2 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E2);                                
                        break;
                    // With mask 0x8 a 2880-pixel entry yields widths 2880, 1440 and 720.
                    case 0x8:
                        DisplayEDIDConstants.EDID_MODE E3;
                        E3 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E3);
                        DisplayEDIDConstants.EDID_MODE E4;
                        E4 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E4);
                        DisplayEDIDConstants.EDID_MODE E5;
                        E5 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 4),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E5);
                        break;
                    case 0xA:
                        DisplayEDIDConstants.EDID_MODE E6;
                        E6 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E6);
                        break;
                    // Only the halved width is listed, for example 1440 from a 2880-pixel entry.
                    case 0x2:
                        DisplayEDIDConstants.EDID_MODE E7;
                        E7 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E7);
                        break;
                    default:
                        DisplayEDIDConstants.EDID_MODE E8;
                        E8 = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modeList.Add(E8);
                        break;
                }
            }
            catch (Exception er)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPRMaskModes. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            return modeList;
        }

        /// <summary>
        /// gets rawdata of EDID.
        /// </summary>
        private static string GetEdidRawData()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                uint edidIndex;
                // edidIndex takes 0, 16 and so on up to 112: eight rows of sixteen bytes covering
                // all 128 bytes of block 0.
                for (edidIndex = 0; edidIndex < 126; edidIndex += 16)
                {
                    // Each byte is written as two upper-case hex digits followed by a space; the
                    // fixed culture keeps the digits the same in every locale.
                    sb.Append(Data[edidIndex + 0x0].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x1].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x2].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x3].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x4].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x5].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x6].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x7].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x8].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0x9].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xa].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xb].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xc].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xd].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xe].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                Data[edidIndex + 0xf].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                    sb.AppendLine();
                }
                // Extension rows follow after a blank line, and only when block 1 was read.
                if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)//In case of Vega this is 3, this is number of blocks used in EDID.
                {
                    sb.AppendLine();
                    // Each pass prints the sixteen-byte rows of Data2.
                    for (int j = 1; j <= oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag; ++j)
                    {
                        for (edidIndex = 0; edidIndex < 126; edidIndex += 16)
                        {
                            sb.Append(Data2[edidIndex + 0x0].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x1].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x2].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x3].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x4].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x5].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x6].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x7].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x8].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0x9].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xa].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xb].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xc].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xd].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xe].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " +
                                        Data2[edidIndex + 0xf].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                            sb.AppendLine();
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // On an exception, the text gathered so far is returned.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetEdidRawData. Exception:" + er.Message + er.InnerException, LogLevel.Error);
            }
            return sb.ToString();
        }
    }
}
