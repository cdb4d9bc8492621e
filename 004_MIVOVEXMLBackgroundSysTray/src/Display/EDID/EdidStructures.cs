/*
 * Describes the raw EDID data the driver returns and the mode lists that turn its bits and codes
 * into resolutions. The base block and each extension block are byte-exact 128-byte overlays, and
 * one detailed timing descriptor covers 18 of the base block's 72 detailed bytes.
 * DisplayEDIDConstants maps established-timing bits to EDID_MODES by bit position. It maps CEA
 * video identification codes to EDIDVIDEOMODES at index code - 1, and HDMI vendor-specific codes
 * to EDIDV1VideoModes4K the same way. Element order in each table is therefore the lookup key and
 * must be kept.
 */
using System.Runtime.InteropServices;

namespace MIVOVEX.ML.BackgroundSysTray.Display.EDID
{
    /// <summary>
    /// EDID 1.x base block (128 bytes, VESA E-EDID layout) as the driver returns it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EDID_VERSION1_STRUCTURE
    {
        /// <summary>
        /// Pack = 1 and the array sizes give a 128-byte block with these offsets: header 0,
        /// manufacturer 8, product 10, serial 12, week 16, year 17, version 18, basic parameters
        /// 20, chromaticity 25, established timings 35, standard timings 38, detailed blocks 54,
        /// extension flag 126 and checksum 127.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ucEDID_Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_ManufacturerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_ProductCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ucEDID_SerialNumber;
        public byte ucEDID_WeekOfManufacture;
        public byte ucEDID_YearOfManufacture;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_EDIDVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] ucEDID_BasicDisplayParams;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ucEDID_Chromaticity;
        /// <summary>
        /// These three bytes map bit by bit onto EDID_MODES. Bit 7 of the first byte is entry 0,
        /// and bit 0 of the third byte is entry 23.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ucEDID_EstablishedRates;
        /// <summary>
        /// Eight standard timing entries of two bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucEDID_StandardRates;
        /// <summary>
        /// Four 18-byte descriptors (4 x 18 = 72). In the E-EDID layout, a descriptor whose first
        /// two bytes are not both zero is a detailed timing that fits DTDMODE_STRUCTURE.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
        public byte[] ucEDID_DetailedRates;
        /// <summary>
        /// The number of 128-byte extension blocks that follow. Each one fits
        /// EDID_VERSION1_STRUCTURE_BLOCK2.
        /// </summary>
        public byte ucEDID_ExtensionFlag;
        /// <summary>
        /// Per the standard, all 128 bytes of the block, including this one, sum to 0 modulo 256.
        /// </summary>
        public byte ucEDID_Checksum;
    }

    /// <summary>
    /// One 128-byte EDID extension block as raw bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EDID_VERSION1_STRUCTURE_BLOCK2
    {
        /// <summary>
        /// Kept as raw bytes. The block is parsed by index, not overlaid with named fields.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] ucEDID_Extendedblock;
    }

    /// <summary>
    /// 18-byte detailed timing descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DTDMODE_STRUCTURE
    {
        /// <summary>
        /// A little-endian pixel clock in units of 10 kHz, as the E-EDID layout defines it. For
        /// example, 14850 is 148.5 MHz. Pack = 1 keeps the struct at exactly 18 bytes.
        /// </summary>
        public ushort wPixelClock;
        public byte ucHA_low;
        public byte ucHBL_low;
        /// <summary>
        /// As in the E-EDID layout, this byte holds the upper four bits for each of the two bytes
        /// before it, with the first one's bits in the upper nibble. For example, a low byte of
        /// 0x80 with an upper nibble of 7 gives 0x780 = 1920.
        /// </summary>
        public byte ucHAHBL_high;
        public byte ucVA_low;
        public byte ucVBL_low;
        /// <summary>
        /// Uses the same nibble split for the two bytes before it.
        /// </summary>
        public byte ucVAVBL_high;
        public byte ucHSO_low;
        public byte ucHSPW_low;
        public byte ucVSOVSPW_low;
        /// <summary>
        /// Supplies the top two bits of each of the four sync values. Their low bits sit in the
        /// three bytes before it, and the middle one of those bytes packs two 4-bit halves.
        /// </summary>
        public byte ucHSVS_high;
        public byte ucHIS_low;
        public byte ucVIS_low;
        /// <summary>
        /// Holds the upper nibbles of the two image-size bytes before it, in the same order as the
        /// other high bytes.
        /// </summary>
        public byte ucHISVIS_high;
        public byte ucHBorder;
        public byte ucVBorder;
        /// <summary>
        /// In the E-EDID layout, bit 7 of this byte marks an interlaced timing.
        /// </summary>
        public byte ucFlags;
    }

    /// <summary>
    /// Mode tables of the EDID and CEA-861 standards.
    /// </summary>
    public static class DisplayEDIDConstants
    {
        /// <summary>
        /// One row of EDID_MODES, and the timing part of each EDIDVIDEOMODE. EDID_MODES has 24
        /// rows, one per established-timing bit. The last seven rows are new EDID_MODE() with every
        /// field 0, so a set bit there yields a 0 x 0 mode at rate 0.
        /// </summary>
        public struct EDID_MODE
        {
            public short Width;
            public short Height;
            public short RefreshRate;
            public int InterlacedFlag;

            /// <summary>
            /// The arguments are narrowed to short, so width, height and rate must stay within
            /// 32767. Every table value does.
            /// </summary>
            public EDID_MODE(int width, int height, int refreshRate, int interlaced)
            {
                Width = (short)width;
                Height = (short)height;
                RefreshRate = (short)refreshRate;
                // Every table row here uses 1 for interlaced and 0 for progressive. For example,
                // established-timing entry 11 is 1024 x 768 at 87 interlaced.
                InterlacedFlag = interlaced;
            }
        }

        /// <summary>
        /// A CEA video identification code (indexTable) with its pixel-repetition mask and timing.
        /// </summary>
        public struct EDIDVIDEOMODE
        {
            /// <summary>
            /// Equals the position plus 1 in both EDIDVIDEOMODES and EDIDV1VideoModes4K, which is
            /// why a code c is read from index c - 1.
            /// </summary>
            public int indexTable;
            /// <summary>
            /// Several bits can be set, as in 0xA and 0xC, so test it with a bitwise AND rather
            /// than equality.
            /// </summary>
            public int prMask;
            /// <summary>
            /// Several codes share the same size and rate. For example, codes 2 and 3 are both 720
            /// x 480 at 60, and codes 5 and 16 differ only by the interlaced flag. A search by size
            /// and rate alone finds the first of them.
            /// </summary>
            public EDID_MODE TimingInfo;

            /// <summary>
            /// The index and mask are stored as given and are not checked against the table
            /// position. Codes from EDIDV1VideoModes4K start again at 1: code 1 there is 3840 x
            /// 2160 at 30, while code 1 in EDIDVIDEOMODES is 640 x 480 at 60.
            /// </summary>
            public EDIDVIDEOMODE(int index, int mask, int width, int height, int refreshRate, int interlaced)
            {
                indexTable = index;
                prMask = mask;
                TimingInfo = new EDID_MODE(width, height, refreshRate, interlaced);
            }
        }

        /// <summary>
        /// Established timings I, II and the manufacturer byte, bit 7 of byte 35 first.
        /// </summary>
        public static readonly EDID_MODE[] EDID_MODES = new EDID_MODE[]
        {
            new EDID_MODE(720, 400, 70, 0), new EDID_MODE(720, 400, 88, 0), new EDID_MODE(640, 480, 60, 0), new EDID_MODE(640, 480, 67, 0),
            new EDID_MODE(640, 480, 72, 0), new EDID_MODE(640, 480, 75, 0), new EDID_MODE(800, 600, 56, 0), new EDID_MODE(800, 600, 60, 0),
            new EDID_MODE(800, 600, 72, 0), new EDID_MODE(800, 600, 75, 0), new EDID_MODE(832, 624, 75, 0), new EDID_MODE(1024, 768, 87, 1),
            new EDID_MODE(1024, 768, 60, 0), new EDID_MODE(1024, 768, 70, 0), new EDID_MODE(1024, 768, 75, 0), new EDID_MODE(1280, 1024, 75, 0),
            new EDID_MODE(1152, 870, 75, 0), new EDID_MODE(), new EDID_MODE(), new EDID_MODE(),
            new EDID_MODE(), new EDID_MODE(), new EDID_MODE(), new EDID_MODE()
        };

        /// <summary>
        /// CEA-861 video identification codes 1 to 107, at position code - 1.
        /// </summary>
        public static readonly EDIDVIDEOMODE[] EDIDVIDEOMODES = new EDIDVIDEOMODE[]
        {
                new EDIDVIDEOMODE(1, 0x1, 640, 480, 60, 0),
                new EDIDVIDEOMODE(2, 0x1, 720, 480, 60, 0),
                new EDIDVIDEOMODE(3, 0x1, 720, 480, 60, 0),
                new EDIDVIDEOMODE(4, 0x1, 1280, 720, 60, 0),
                new EDIDVIDEOMODE(5, 0x1, 1920, 1080, 60, 1),
                new EDIDVIDEOMODE(6, 0x2, 1440, 480, 60, 1),
                new EDIDVIDEOMODE(7, 0x2, 1440, 480, 60, 1),
                new EDIDVIDEOMODE(8, 0x2, 1440, 240, 60, 0),
                new EDIDVIDEOMODE(9, 0x2, 1440, 240, 60, 0),
                new EDIDVIDEOMODE(10, 0x8, 2880, 480, 60, 1),
                new EDIDVIDEOMODE(11, 0x8, 2880, 480, 60, 1),
                new EDIDVIDEOMODE(12, 0x8, 2880, 240, 60, 0),
                new EDIDVIDEOMODE(13, 0x8, 2880, 240, 60, 0),
                new EDIDVIDEOMODE(14, 0xC, 1440, 480, 60, 0),
                new EDIDVIDEOMODE(15, 0xC, 1440, 480, 60, 0),
                new EDIDVIDEOMODE(16, 0x1, 1920, 1080, 60, 0),
                new EDIDVIDEOMODE(17, 0x1, 720, 576, 50, 0),
                new EDIDVIDEOMODE(18, 0x1, 720, 576, 50, 0),
                new EDIDVIDEOMODE(19, 0x1, 1280, 720, 50, 0),
                new EDIDVIDEOMODE(20, 0x1, 1920, 1080, 50, 1),
                new EDIDVIDEOMODE(21, 0x2, 1440, 576, 50, 1),
                new EDIDVIDEOMODE(22, 0x2, 1440, 576, 50, 1),
                new EDIDVIDEOMODE(23, 0x2, 1440, 288, 50, 0),
                new EDIDVIDEOMODE(24, 0x2, 1440, 288, 50, 0),
                new EDIDVIDEOMODE(25, 0x8, 2880, 576, 50, 1),
                new EDIDVIDEOMODE(26, 0x8, 2880, 576, 50, 1),
                new EDIDVIDEOMODE(27, 0x8, 2880, 288, 50, 0),
                new EDIDVIDEOMODE(28, 0x8, 2880, 288, 50, 0),
                new EDIDVIDEOMODE(29, 0xC, 1440, 576, 50, 0),
                new EDIDVIDEOMODE(30, 0xC, 1440, 576, 50, 0),
                new EDIDVIDEOMODE(31, 0x1, 1920, 1080, 50, 0),
                new EDIDVIDEOMODE(32, 0x1, 1920, 1080, 24, 0),
                new EDIDVIDEOMODE(33, 0x1, 1920, 1080, 25, 0),
                new EDIDVIDEOMODE(34, 0x1, 1920, 1080, 30, 0),
                new EDIDVIDEOMODE(35, 0xA, 2880, 480, 60, 0),
                new EDIDVIDEOMODE(36, 0xA, 2880, 480, 60, 0),
                new EDIDVIDEOMODE(37, 0xA, 2880, 576, 50, 0),
                new EDIDVIDEOMODE(38, 0xA, 2880, 576, 50, 0),
                new EDIDVIDEOMODE(39, 0x1, 1920, 1080, 50, 1),
                new EDIDVIDEOMODE(40, 0x1, 1920, 1080, 100, 1),
                new EDIDVIDEOMODE(41, 0x1, 1280, 720, 100, 0),
                new EDIDVIDEOMODE(42, 0x1, 720, 576, 100, 0),
                new EDIDVIDEOMODE(43, 0x1, 720, 576, 100, 0),
                new EDIDVIDEOMODE(44, 0x2, 1440, 576, 100, 1),
                new EDIDVIDEOMODE(45, 0x2, 1440, 576, 100, 1),
                new EDIDVIDEOMODE(46, 0x1, 1920, 1080, 120, 1),
                new EDIDVIDEOMODE(47, 0x1, 1280, 720, 120, 0),
                new EDIDVIDEOMODE(48, 0x1, 720, 480, 120, 0),
                new EDIDVIDEOMODE(49, 0x1, 720, 480, 120, 0),
                new EDIDVIDEOMODE(50, 0x2, 1440, 480, 120, 1),
                new EDIDVIDEOMODE(51, 0x2, 1440, 480, 120, 1),
                new EDIDVIDEOMODE(52, 0x1, 720, 576, 200, 0),
                new EDIDVIDEOMODE(53, 0x1, 720, 576, 200, 0),
                new EDIDVIDEOMODE(54, 0x2, 1440, 576, 200, 1),
                new EDIDVIDEOMODE(55, 0x2, 1440, 576, 200, 1),
                new EDIDVIDEOMODE(56, 0x1, 720, 480, 240, 0),
                new EDIDVIDEOMODE(57, 0x1, 720, 480, 240, 0),
                new EDIDVIDEOMODE(58, 0x2, 1440, 480, 240, 1),
                new EDIDVIDEOMODE(59, 0x2, 1440, 480, 240, 1),
                new EDIDVIDEOMODE(60, 0x1, 1280, 720, 24, 0),
                new EDIDVIDEOMODE(61, 0x1, 1280, 720, 25, 0),
                new EDIDVIDEOMODE(62, 0x1, 1280, 720, 30, 0),
                new EDIDVIDEOMODE(63, 0x1, 1920, 1080, 120, 0),
                new EDIDVIDEOMODE(64, 0x1, 1920, 1080, 100, 0),
                new EDIDVIDEOMODE(65, 0x1, 1280, 720, 24, 0),
                new EDIDVIDEOMODE(66, 0x1, 1280, 720, 25, 0),
                new EDIDVIDEOMODE(67, 0x1, 1280, 720, 30, 0),
                new EDIDVIDEOMODE(68, 0x1, 1280, 720, 50, 0),
                new EDIDVIDEOMODE(69, 0x1, 1280, 720, 60, 0),
                new EDIDVIDEOMODE(70, 0x1, 1280, 720, 100, 0),
                new EDIDVIDEOMODE(71, 0x1, 1280, 720, 120, 0),
                new EDIDVIDEOMODE(72, 0x1, 1920, 1080, 24, 0),
                new EDIDVIDEOMODE(73, 0x1, 1920, 1080, 25, 0),
                new EDIDVIDEOMODE(74, 0x1, 1920, 1080, 30, 0),
                new EDIDVIDEOMODE(75, 0x1, 1920, 1080, 50, 0),
                new EDIDVIDEOMODE(76, 0x1, 1920, 1080, 60, 0),
                new EDIDVIDEOMODE(77, 0x1, 1920, 1080, 100, 0),
                new EDIDVIDEOMODE(78, 0x1, 1920, 1080, 120, 0),
                new EDIDVIDEOMODE(79, 0x1, 1680, 720, 24, 0),
                new EDIDVIDEOMODE(80, 0x1, 1680, 720, 25, 0),
                new EDIDVIDEOMODE(81, 0x1, 1680, 720, 30, 0),
                new EDIDVIDEOMODE(82, 0x1, 1680, 720, 50, 0),
                new EDIDVIDEOMODE(83, 0x1, 1680, 720, 60, 0),
                new EDIDVIDEOMODE(84, 0x1, 1680, 720, 100, 0),
                new EDIDVIDEOMODE(85, 0x1, 1680, 720, 120, 0),
                new EDIDVIDEOMODE(86, 0x1, 2560, 1080, 24, 0),
                new EDIDVIDEOMODE(87, 0x1, 2560, 1080, 25, 0),
                new EDIDVIDEOMODE(88, 0x1, 2560, 1080, 30, 0),
                new EDIDVIDEOMODE(89, 0x1, 2560, 1080, 50, 0),
                new EDIDVIDEOMODE(90, 0x1, 2560, 1080, 60, 0),
                new EDIDVIDEOMODE(91, 0x1, 2560, 1080, 100, 0),
                new EDIDVIDEOMODE(92, 0x1, 2560, 1080, 120, 0),
                new EDIDVIDEOMODE(93, 0x1, 3840, 2160, 24, 0),
                new EDIDVIDEOMODE(94, 0x1, 3840, 2160, 25, 0),
                new EDIDVIDEOMODE(95, 0x1, 3840, 2160, 30, 0),
                new EDIDVIDEOMODE(96, 0x1, 3840, 2160, 50, 0),
                new EDIDVIDEOMODE(97, 0x1, 3840, 2160, 60, 0),
                new EDIDVIDEOMODE(98, 0x1, 4096, 2160, 24, 0),
                new EDIDVIDEOMODE(99, 0x1, 4096, 2160, 25, 0),
                new EDIDVIDEOMODE(100, 0x1, 4096, 2160, 30, 0),
                new EDIDVIDEOMODE(101, 0x1, 4096, 2160, 50, 0),
                new EDIDVIDEOMODE(102, 0x1, 4096, 2160, 60, 0),
                new EDIDVIDEOMODE(103, 0x1, 3840, 2160, 24, 0),
                new EDIDVIDEOMODE(104, 0x1, 3840, 2160, 25, 0),
                new EDIDVIDEOMODE(105, 0x1, 3840, 2160, 30, 0),
                new EDIDVIDEOMODE(106, 0x1, 3840, 2160, 50, 0),
                new EDIDVIDEOMODE(107, 0x1, 3840, 2160, 60, 0),
        };

        /// <summary>
        /// HDMI VICs of the vendor-specific data block.
        /// </summary>
        public static readonly EDIDVIDEOMODE[] EDIDV1VideoModes4K = new EDIDVIDEOMODE[]
        {
            new EDIDVIDEOMODE(1, 0x1, 3840, 2160, 30, 0),
            new EDIDVIDEOMODE(2, 0x1, 3840, 2160, 25, 0),
            new EDIDVIDEOMODE(3, 0x1, 3840, 2160, 24, 0),
            new EDIDVIDEOMODE(4, 0x1, 4096, 2160, 24, 0)
        };
    }
}
