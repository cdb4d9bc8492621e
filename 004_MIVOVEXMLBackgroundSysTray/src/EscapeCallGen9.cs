/*
 * Talks to the display driver through escape calls. Each method fills a driver argument structure
 * and builds a header with GetDisplayHeader, holding the major code, the escape and file version
 * pair and the function code. It hands both to DriverInterface<T>.InvokeDriverEscape, which
 * returns an NTStatus and leaves the driver's reply in the structure passed by ref. The reply
 * fields are then copied into the program's own models: port and copy-protection flags, system and
 * GOP data, registry values, EDID blocks, collage state and custom scaling. The mode table and
 * custom scaling need calls in order: read the current topology, edit it, send it back under
 * another query, and for modes add a variable-length call through GetRawData. DetectHardware
 * stores the driver's reported version in the shared m_escapeVersion field.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using global::IXROREL.CommonLibrary.Logging;
    using global::IXROREL.CommonLibrary.Model.Display;

    public partial class EscapeCallGen9 : EscapeCall
    {
        #region Private Variables

        // IOCTL
        private const int GET_REG_VALUE = 0x00000001;
        /// <summary>
        /// Goes into the Action field for registry writes; reads put GET_REG_VALUE in the same
        /// field, and both use the same registry escape function.
        /// </summary>
        private const int SET_REG_VALUE = 0x00000010;
        private const int SET_MEDIA_DWORD_VALUE = 0x00000100;

        // Version info
        private const UInt16 INVALID_ESCAPE_VERSION = 0xFFFF;
        /// <summary>
        /// Version pair stamped into every header by GetDisplayHeader; DetectHardware also compares
        /// the driver's reported pair against these two values.
        /// </summary>
        internal const UInt16 CUI_ESCAPE_VERSION = 0x02;
        private const UInt16 CUI_ESCAPE_FILE_VERSION = 0x01;
        private const int CUI_ESC_ERROR_VRR_NO_ERROR = 0x1;

        private const int MAT_SIZE = 3;
        private CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS _HueSaturationCSC;

        public const int CUI_ESC_GBD_DATA_SIZE = 28; // data is 110 bytes but EscapeHEader only holds 28 bytes, any read or write should be in multiples of 28
        public const int CUI_ESC_MAX_GAMMA_ELEMENTS = 1024;

        public const int CSC_MATRIX_COEFFICIENTS = 9; //4x4 sent by collage but driver expects 3x3
        
        //Gamut Enhacement & Color correction
        public const int CUI_ESC_NUM_CSC_COEFFICIENTS = 9;
        public const int CUI_ESC_NUM_GE_LUT_COEFFICIENTS = 17;
        public const int GAMUT_EXPANSION_MIN = 1;
        public const int GAMUT_EXPANSION_MAX = 5;
        public const int COLOR_ACCURACY_DEFAULT = 1;
        public const int MAIN_GAMUT_EXPANSION_LEVEL_DEFAULT = 5;

        private const int MAXCustomWGMatrixArraySize = 36;
        public const int CUI_ESC_MAX_PATHS = 3;     // Max number of paths that can be scanned from the given topology
        public const int CUI_ESC_MAX_VIEWS = 8;     // Max number of Independent views that should be scanned from the given topology
        private const int CUI_ESC_MAX_DISPLAYS = 32;
        private const int CUI_ESC_MAX_DPSTATES = 10;	// Max number of linkDomain Engines for each display

        private const int StandardModeSize = 12;
        private const int DetailedModeSize = 23;
        private const int DefaultColorInfo = 14;
#pragma warning restore 1591
        #endregion

        private PowerFeatures supportedFeatures;

        #region Private

        const int MAX_DPSTATES = 10;  // Max number of link Engines a Display can support

        #endregion

        /// <summary>
        /// Does Escape call if supported to identify the driver supports version 2
        /// </summary>
        /// <returns>NTStatus</returns>
        public override NativeMethods.NTStatus DetectHardware()
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;

            // The driver's reply lands in m_escapeVersion, which outlives this call. The returned
            // status is that of the version query alone: a reply with another version pair still
            // returns Success and only skips the log line, so a caller that must tell the versions
            // apart has to compare m_escapeVersion itself.
            ntStatus = GetEscapeVersion(ref m_escapeVersion);
            if (ntStatus == NativeMethods.NTStatus.Success &&
                m_escapeVersion.EscapeVersion == CUI_ESCAPE_VERSION &&
                m_escapeVersion.FileVersion == CUI_ESCAPE_FILE_VERSION)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("DetectHardware: Found Legacy Driver Gen 9 hardware.");
            }

            return ntStatus;
        }

        /// <summary>
        /// Get display info 
        /// </summary>
        private GFX_ESCAPE_HEADER GetDisplayHeader(CUI_COM_FUNCTIONS escapeFunc)
        {
            // Every escape in this class goes out with major code 1 and this class's version pair;
            // only the minor code changes, taken straight from the CUI_COM_FUNCTIONS value, so one
            // builder serves reads, writes and queries alike.
            GFX_ESCAPE_HEADER escHeader = new GFX_ESCAPE_HEADER();
            escHeader.ulMajorEscapeCode = 1;
            escHeader.usEscapeVersion = CUI_ESCAPE_VERSION;
            escHeader.usFileVersion = CUI_ESCAPE_FILE_VERSION;
            escHeader.uiMinorEscapeCode = (uint)escapeFunc;
            return escHeader;
        }

        private GFX_ESCAPE_HEADER GetDisplayHeader1(CUI_COM_FUNCTIONS escapeFunc)
        {
            // Fills the same four header fields with the same values as GetDisplayHeader.
            GFX_ESCAPE_HEADER escHeader = new GFX_ESCAPE_HEADER();
            escHeader.ulMajorEscapeCode = 1;
            escHeader.usEscapeVersion = CUI_ESCAPE_VERSION;
            escHeader.usFileVersion = CUI_ESCAPE_FILE_VERSION;
            escHeader.uiMinorEscapeCode = (uint)escapeFunc;
            return escHeader;
        }

        /// <summary>
        /// Get display HDMI Info. Wrapper for driver escape function to get HDMI data
        /// </summary>
        public override NativeMethods.NTStatus GetDisplayHDMIInfo(UInt32 DisplayId, ref HDMIData data)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.CommandFailed;
            try
            {
                // The caller's value is set to InternalOrDvi before the call, so a failed escape
                // or a caught exception still leaves a defined answer; only the returned status
                // tells those cases apart from a real result.
                data = HDMIData.InternalOrDvi;
                CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS queryDisplayDetailsArgs = new CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_QUERY_DISPLAY_DETAILS);
                queryDisplayDetailsArgs.ulDisplayUID = DisplayId;
                ntStatus = DriverInterface<CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(escHeader, ref queryDisplayDetailsArgs);
                if (ntStatus == NativeMethods.NTStatus.Success)
                {
                    // Only the CUI_ESC_INTHDMIB_PORT type counts as HDMI; every other port type
                    // the driver reports maps to InternalOrDvi.
                    if (queryDisplayDetailsArgs.ePortType == CUI_ESC_PORT_TYPES.CUI_ESC_INTHDMIB_PORT)
                    {
                        data = HDMIData.HDMI;
                    }
                    else
                    {
                        data = HDMIData.InternalOrDvi;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not thrown; the status stays CommandFailed unless the
                // escape had already returned one.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayHDMIInfo - Gen9" + ex.Message, LogLevel.Error);
            }
            return ntStatus;
        }

        /// <summary>
        /// Get display HDCP Info. Wrapper for driver escape function to get HDCP data
        /// </summary>
        /// <param name="DisplayId">Display UID of the attached Display. </param>
        /// <param name="hDCPEnabled">HDCP version supported by the monitor, or disabled.</param>
        /// <returns>NT status of the call.</returns>
        public override NativeMethods.NTStatus GetDisplayHDCPInfo(UInt32 DisplayId, ref HDCPConstants hDCPEnabled)
        {
            var ntStatus = NativeMethods.NTStatus.CommandFailed;
            try
            {
                // Defaults to Disabled first, so a failure, an exception or a monitor version the
                // switch does not list all return Disabled.
                hDCPEnabled = HDCPConstants.Disabled;
                CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS queryDisplayDetailsArgs = new CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_QUERY_DISPLAY_DETAILS);
                queryDisplayDetailsArgs.ulDisplayUID = DisplayId;
                ntStatus = DriverInterface<CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(escHeader, ref queryDisplayDetailsArgs);
                if (ntStatus == NativeMethods.NTStatus.Success)
                {
                    // The monitor's HDCP version comes from the diagnostic section of the display
                    // capabilities: 1.4 maps to HDCP1_X, 2.2 to HDCP2_X, and the invalid value to
                    // Disabled.
                    switch (queryDisplayDetailsArgs.stDisplayDeviceCaps.stDiagInfo.HdcpVersionInfo.MonitorHdcpVersion)
                    {
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_INVALIDHDCPVERSION: hDCPEnabled = HDCPConstants.Disabled; break;
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_HDCP1_4: hDCPEnabled = HDCPConstants.HDCP1_X; break;
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_HDCP2_2: hDCPEnabled = HDCPConstants.HDCP2_X; break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("IsHDCPSupported - Gen9" + ex.Message, LogLevel.Error);
            }
            return ntStatus;
        }

        public override NativeMethods.NTStatus GetSystemInformation(ref MIVOVEXSystemInformation mivovexSystemInfo)
        {
            var ntStatus = NativeMethods.NTStatus.CommandFailed;
            try
            {
                CUI_ESC_GET_SYSTEM_INFO_ARGS arguments = new CUI_ESC_GET_SYSTEM_INFO_ARGS();
                GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SYSTEM_INFO);
                ntStatus = DriverInterface<CUI_ESC_GET_SYSTEM_INFO_ARGS>.InvokeDriverEscape(escHeader, ref arguments);
                if (ntStatus == NativeMethods.NTStatus.Success)
                {
                    // Fields are copied into the caller's model only on success; on a failed
                    // escape mivovexSystemInfo is left as the caller passed it.
                    mivovexSystemInfo.DVMTMemSize.ulInUseVidMemSize = arguments.dvmtMemSize.ulInUseVidMemSize;
                    mivovexSystemInfo.DVMTMemSize.ulMaxVidMemSize = arguments.dvmtMemSize.ulMaxVidMemSize;
                    mivovexSystemInfo.DVMTMemSize.ulMinVidMemSize = arguments.dvmtMemSize.ulMinVidMemSize;
                    mivovexSystemInfo.DVMTMemSize.ulSystemMemTotal = arguments.dvmtMemSize.ulSystemMemTotal;

                    mivovexSystemInfo.FeatureList = arguments.ulskuFeatureList;

                    mivovexSystemInfo.OSInfo.WDDMVer = arguments.stOSInfo.ulWDDMVer;
                    mivovexSystemInfo.OSInfo.VMSSupport = false;
                    // Only an exact 1 counts as supported; any other value, including other
                    // nonzero values, leaves VMSSupport false.
                    if (1 == arguments.stOSInfo.bVMSSupport)
                    {
                        mivovexSystemInfo.OSInfo.VMSSupport = true;
                    }

                    //Retrieve and translate GOP version information.
                    if (BIOS_GOP_INFO_VERSION_TYPES.BIOS_GOP_INFO_VERSION_TYPE_VBT == arguments.stBiosGopInfo.versionType)
                    {
                        // When the driver tags the build number as VBT, its bytes are decoded as
                        // single-byte ASCII with a V prefix; otherwise they are decoded as UTF-16
                        // with a G prefix, so the prefix shows which path was taken.
                        mivovexSystemInfo.GOPVersion = "V" + ASCIIEncoding.ASCII.GetString(arguments.stBiosGopInfo.ucBuildNum);
                        // The fixed-size buffer is cut at its first null character, e.g. the bytes
                        // of 1234 followed by nulls give V1234. A buffer with no null at all is
                        // replaced by VInvalid instead of being used as is.
                        int nullCharIndex = mivovexSystemInfo.GOPVersion.IndexOf('\0');
                        if (nullCharIndex != -1)
                        {
                            mivovexSystemInfo.GOPVersion = mivovexSystemInfo.GOPVersion.Substring(0, nullCharIndex);
                        }
                        else
                        {
                            mivovexSystemInfo.GOPVersion = "VInvalid";
                        }
                    }
                    else
                    {
                        // UTF-16 decoding reads two bytes per character, so the cut at the first
                        // null falls on a character boundary; as above, a buffer with no null
                        // becomes GInvalid.
                        mivovexSystemInfo.GOPVersion = "G" + ASCIIEncoding.Unicode.GetString(arguments.stBiosGopInfo.ucBuildNum);
                        int nullCharIndex = mivovexSystemInfo.GOPVersion.IndexOf('\0');
                        if (nullCharIndex != -1)
                        {
                            mivovexSystemInfo.GOPVersion = mivovexSystemInfo.GOPVersion.Substring(0, nullCharIndex);
                        }
                        else
                        {
                            mivovexSystemInfo.GOPVersion = "GInvalid";
                        }
                    }

                    // Driver enum values are cast through uint into the program's own enums, so
                    // each pair of enums must keep matching numeric values.
                    mivovexSystemInfo.MivovexPlatformInfo.PlatformType = (PLATFORM_TYPE)((uint)arguments.stChipSetInfo.ePlatformType);
                    mivovexSystemInfo.MivovexPlatformInfo.ProductFamily = (GFX_PRODUCT_FAMILY)((uint)arguments.stChipSetInfo.eChipsetFamily);
                    mivovexSystemInfo.MivovexPlatformInfo.CPUType = (INTEL_CPUTYPE)((uint)arguments.stCPUInfo.eCPU_ID);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other getters here, failures are logged and thrown again as a new
                // Exception whose message joins the original message and inner exception, so
                // callers must catch it.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetSystemInformation. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                throw new Exception(ex.Message + ex.InnerException);
            }
            return ntStatus;
        }

        public override NativeMethods.NTStatus GetRegistryDWORD(MIVOVEXRegAccess regDword, ref UInt32 retValue)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            // Reads one DWORD through the registry escape with the GET action; the value name
            // comes straight from the caller, and the location is cast to the driver's enum by
            // number.
            CUI_ESC_REGISTRY_DWORD_ARGS driverArgs = new CUI_ESC_REGISTRY_DWORD_ARGS();
            driverArgs.Action = (uint)GET_REG_VALUE;
            driverArgs.pwszValueName = regDword.ValueName;
            driverArgs.eLocation = (CUI_ESC_REG_LOC)regDword.Location;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_DWORD);
            ntStatus = DriverInterface<CUI_ESC_REGISTRY_DWORD_ARGS>.InvokeDriverEscape(escHeader, ref driverArgs);
            // Assigned whatever dwValue holds after the call, whether or not the call succeeded,
            // so callers should rely on retValue only when the status is Success. Nothing here
            // catches exceptions, so errors from the escape layer reach the caller.
            retValue = driverArgs.dwValue;
            return ntStatus;
        }

        public override NativeMethods.NTStatus GetRegistryBinary(MIVOVEXRegAccess regBinary, ref byte[] retValue)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_REGISTRY_BINARY_ARGS driverArgs = new CUI_ESC_REGISTRY_BINARY_ARGS();
            driverArgs.Action = (uint)GET_REG_VALUE;
            driverArgs.pwszValueName = regBinary.ValueName;
            driverArgs.eLocation = (CUI_ESC_REG_LOC)regBinary.Location;
            // dwSize tells the driver how many bytes to read into buffer.
            driverArgs.dwSize = regBinary.Size;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_BINARY);
            ntStatus = DriverInterface<CUI_ESC_REGISTRY_BINARY_ARGS>.InvokeDriverEscape(escHeader, ref driverArgs);
            // retValue is replaced by the structure's buffer array after the call, regardless of
            // status.
            retValue = driverArgs.buffer;
            return ntStatus;
        }

        public override NativeMethods.NTStatus SetRegistryDWORD(MIVOVEXRegAccess regDword, UInt32 value)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_REGISTRY_DWORD_ARGS driverArgs = new CUI_ESC_REGISTRY_DWORD_ARGS();
            driverArgs.Action = (uint)SET_REG_VALUE;
            driverArgs.pwszValueName = regDword.ValueName;
            driverArgs.eLocation = (CUI_ESC_REG_LOC)regDword.Location;
            // Same escape and fields as GetRegistryDWORD; only the Action flag and the value to
            // write differ.
            driverArgs.dwValue = value;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_DWORD);
            ntStatus = DriverInterface<CUI_ESC_REGISTRY_DWORD_ARGS>.InvokeDriverEscape(escHeader, ref driverArgs);
            return ntStatus;
        }

        public override NativeMethods.NTStatus SetRegistryBinary(MIVOVEXRegAccess regBinary, byte[] value)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_REGISTRY_BINARY_ARGS driverArgs = new CUI_ESC_REGISTRY_BINARY_ARGS();
            driverArgs.Action = (uint)SET_REG_VALUE;
            driverArgs.pwszValueName = regBinary.ValueName;
            driverArgs.eLocation = (CUI_ESC_REG_LOC)regBinary.Location;
            driverArgs.dwSize = regBinary.Size;
            // The buffer sent to the driver is always 2048 bytes. regBinary.Size must not exceed
            // 2048 or value.Length, or Array.Copy throws ArgumentException, and a null value
            // throws ArgumentNullException; nothing here catches either. E.g. Size 16 copies the
            // first 16 bytes and leaves the other 2032 at zero.
            driverArgs.buffer = new byte[(int)EscapeConst.MAX_REG_BUFFER_SIZE];
            Array.Copy(value, driverArgs.buffer, (int)regBinary.Size);

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_BINARY);
            ntStatus = DriverInterface<CUI_ESC_REGISTRY_BINARY_ARGS>.InvokeDriverEscape(escHeader, ref driverArgs);
            return ntStatus;
        }

        public override NativeMethods.NTStatus GetEDID(int displayID, uint blockNum, ref byte[] edid)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_GET_EDID_ARGS args = new CUI_ESC_GET_EDID_ARGS();
            // blockNum picks which EDID block the driver returns; edid is replaced by the returned
            // array even when the call fails.
            args.ulDisplayUID = displayID;
            args.ulEdidBlockNum = blockNum;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_EDID);
            ntStatus = DriverInterface<CUI_ESC_GET_EDID_ARGS>.InvokeDriverEscape(escHeader, ref args);
            edid = args.EdidData;
            return ntStatus;
        }

        public override NativeMethods.NTStatus DetectDisplays(ref uint numDevice)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_DETECT_DEVICE_ARGS args = new CUI_ESC_DETECT_DEVICE_ARGS();
            args.ulescDetectDeviceFlags = 0x1;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_DETECT_DEVICE);
            ntStatus = DriverInterface<CUI_ESC_DETECT_DEVICE_ARGS>.InvokeDriverEscape(escHeader, ref args);
            // numDevice is written only on success, so a failed detection keeps the caller's
            // previous count.
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                numDevice = args.DispList.nDisplays;
            }

            return ntStatus;
        }

        private NativeMethods.NTStatus GetEscapeVersion(ref CUI_ESC_GET_VERSION_ARGS version)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
            // The caller's structure is sent by ref, so the version reply lands directly in it;
            // DetectHardware passes m_escapeVersion here.
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_VERSION);
            ntStatus = DriverInterface<CUI_ESC_GET_VERSION_ARGS>.InvokeDriverEscape(escHeader, ref version);
            return ntStatus;
        }

        private NativeMethods.NTStatus GetRawData(CUI_COM_FUNCTIONS escapeFunction, ref RAWDATA rawData)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(escapeFunction);
            // Sends a caller-built RAWDATA buffer instead of a fixed structure, which lets
            // QueryModeTable pass a reply area whose size is known only at run time.
            ntStatus = DriverInterface<RAWDATA>.InvokeDriverEscape(escHeader, ref rawData, true);
            return ntStatus;
        }

        public override NativeMethods.NTStatus QueryModeTable(ref Display.DriverModeTable driverModeTable)
        {
            var ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
            try
            {
                // Get the current display topology
                CUI_ESC_QUERY_CURRENT_CONFIG_ARGS QueryConfigArgs = new CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
                // Step one reads the current topology so the path for the requested display can be
                // found; if it fails, its status is returned at once and the mode table is left
                // untouched.
                GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);

                ntStatus = DriverInterface<CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(escHeader, ref QueryConfigArgs);
                if (ntStatus != NativeMethods.NTStatus.Success)
                {
                    return ntStatus;
                }

                // Query the driver mode table for a selected display.
                // Assume that the caller knows which display is to be queried and set the displayID in the driverModeTable
                ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
                // Status was reset just above, so a topology with no path whose target id equals
                // driverModeTable.displayID returns InvalidDisplayAdapter rather than the topology
                // query's Success.
                uint numPaths = QueryConfigArgs.stTopology.ulNumOfPaths;
                for (uint index = 0; index < numPaths; index++)
                {
                    // Every path is checked; if more than one path matched, each would rebuild
                    // ModeTable and the last one would win.
                    if (driverModeTable.displayID == QueryConfigArgs.stTopology.stPathInfo[index].ulTargetId)
                    {
                        //Query the driver mode
                        CUI_ESC_QUERY_MODE_TABLE_ARGS queryModeTableArgs = new CUI_ESC_QUERY_MODE_TABLE_ARGS();
                        queryModeTableArgs.stCuiTopology = QueryConfigArgs.stTopology;
                        CUI_ESC_MODE_INFO_TYPE oldModeInfoType = queryModeTableArgs.stCuiTopology.stPathInfo[index].eModeInfoType;
                        // Step two sends the topology back with only this path marked as a
                        // count-only query, so the driver fills ulNumOfModes without sending mode
                        // details.
                        queryModeTableArgs.stCuiTopology.stPathInfo[index].eModeInfoType = CUI_ESC_MODE_INFO_TYPE.MODE_LIST_NUM_ONLY_QUERIED;

                        escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_MODE_TABLE);
                        ntStatus = DriverInterface<CUI_ESC_QUERY_MODE_TABLE_ARGS>.InvokeDriverEscape(escHeader, ref queryModeTableArgs);
                        if (ntStatus == NativeMethods.NTStatus.Success && queryModeTableArgs.ulNumOfModes > 0)
                        {
                            // Step three marks the path for full details and sends it as raw
                            // bytes, because the reply is the fixed query structure followed by
                            // one CUI_ESC_MODE_INFO per mode.
                            queryModeTableArgs.stCuiTopology.stPathInfo[index].eModeInfoType = CUI_ESC_MODE_INFO_TYPE.MODE_LIST_DETAILS_QUERIED;

                            uint commonModeSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_QUERY_MODE_TABLE_ARGS));
                            uint singleModeSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_MODE_INFO));
                            byte[] rawArray = DriverInterface<CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetByteArray(queryModeTableArgs);

                            RAWDATA rawData = new RAWDATA();
                            // Buffer size is the fixed structure plus one entry per mode. For
                            // example, with a 100-byte query structure, 20-byte mode entries and 3
                            // modes, dwSize is 160, and only the first 100 bytes are seeded from
                            // the serialized query.
                            rawData.dwSize = commonModeSize + singleModeSize * queryModeTableArgs.ulNumOfModes;
                            rawData.rawData = new byte[rawData.dwSize];
                            Array.Copy(rawArray, 0, rawData.rawData, 0, commonModeSize);

                            // Escape call to get the driver modes
                            ntStatus = GetRawData(CUI_COM_FUNCTIONS.COM_ESC_QUERY_MODE_TABLE, ref rawData);
                            if (ntStatus == NativeMethods.NTStatus.Success)
                            {
                                // The fixed part of the reply is copied back and rebuilt into
                                // queryModeTableArgs, so the loop below uses the mode count
                                // returned by this detailed call.
                                Array.Copy(rawData.rawData, 0, rawArray, 0, commonModeSize);
                                queryModeTableArgs = DriverInterface<CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetStructure(rawArray);
                                byte[] rawMode = new byte[singleModeSize];

                                driverModeTable.ModeTable = new List<Display.DriverModeInfo>();
                                for (uint mode = 0; mode < queryModeTableArgs.ulNumOfModes; mode++)
                                {
                                    // Entry offsets follow the same layout: in the example above,
                                    // mode 2 starts at 100 + 2 × 20 = 140 and ends at byte 159.
                                    uint offset = commonModeSize + mode * singleModeSize;
                                    Array.Copy(rawData.rawData, offset, rawMode, 0, singleModeSize);
                                    CUI_ESC_MODE_INFO singleMode = DriverInterface<CUI_ESC_MODE_INFO>.GetStructure(rawMode);

                                    Display.DriverModeInfo driverMode = new Display.DriverModeInfo();
                                    driverMode.usSourceX = singleMode.usSourceX;
                                    driverMode.usSourceY = singleMode.usSourceY;
                                    driverMode.usRefreshRate = singleMode.usRefreshRate;
                                    driverMode.usCompensation = singleMode.stCompensationCaps.usCompensation;
                                    driverMode.bHasTimingInfo = false;

                                    // Timing data is attached only when GetTargetTiming returns a
                                    // value; otherwise bHasTimingInfo stays false and timingInfo
                                    // keeps its default.
                                    DCVideoSignalInfo? timingInfo = GetTargetTiming(index, driverMode);
                                    if (timingInfo != null)
                                    {
                                        driverMode.bHasTimingInfo = true;
                                        driverMode.timingInfo = timingInfo.Value;
                                    }

                                    driverModeTable.ModeTable.Add(driverMode);
                                }

                                QueryConfigArgs.stTopology.stPathInfo[index].eModeInfoType = oldModeInfoType;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryModeTable - Unable to query driver mode", LogLevel.Error);
                            }
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryModeTable - No modes found for the display", LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; the method then returns the status of the
                // last completed step, and ModeTable may hold only the modes added before the
                // failure.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryModeTable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return ntStatus;
        }

        /// <summary>
        /// Gets the status of collage display config
        /// </summary>
        public override NativeMethods.NTStatus GetCollageStatus(ref Boolean bEnable)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;

            CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS args = new CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            args.eOperation = CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_GET;
            args.bCollage = 0;  // Initialize to 0 (Disabled)

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            ntStatus = DriverInterface<CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(escHeader, ref args);
            // Only an exact 1 reads as enabled. bEnable is written even when the escape fails, and
            // then it reflects the pre-set 0 unless the driver changed the field.
            bEnable = ((int)args.bCollage == 1) ? true : false;
            return ntStatus;
        }

        /// <summary>
        /// Sets the status of collage display config
        /// </summary>
        public override NativeMethods.NTStatus SetCollageStatus(Boolean bEnable)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.NotImplemented;

            CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS args = new CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            args.eOperation = CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_SET;
            args.bCollage = 0;  // Initialize to 0 (Disabled)
            if (bEnable)
                args.bCollage = 1;  // Initialize to 1 (Enabled)


            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            ntStatus = DriverInterface<CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(escHeader, ref args);

            // The driver's error field can override the escape status: the not-supported and
            // invalid-rotation errors turn even a Success into InvalidParameters, while any other
            // ulErr leaves the escape status as it is.
            if (args.ulErr == EscapeError.ERROR_COLLAGE_NOT_SUPPPORTED || args.ulErr == EscapeError.ERROR_INVALID_ROTATION_ANGLE)
            {
                ntStatus = NativeMethods.NTStatus.InvalidParameters;
            }
            return ntStatus;
        }

        /// <summary>
        /// Is the collage enable/disable supported by HW
        /// </summary>
        public override bool IsCollageSupported()
        {
            bool bEnable = false;
            CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS args = new CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            args.eOperation = CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_GET;
            args.bCollage = 0;  // Initialize to 0 (Disabled)
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            DriverInterface<CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(escHeader, ref args);
            // The escape status is not consulted; support is denied only when the driver reports
            // the not-supported collage error, so a call that fails with any other ulErr still
            // returns true.
            if (args.ulErr == EscapeError.ERROR_COLLAGE_NOT_SUPPPORTED)
            {
                bEnable = false;
            }
            else
            {
                bEnable = true;
            }
            return bEnable;
        }

        public override CustomScaling GetCustomScaling(int displayID)
        {
            var ntStatus = NativeMethods.NTStatus.NotImplemented;
            var scaling = new CustomScaling();

            // Get the current display topology
            CUI_ESC_QUERY_CURRENT_CONFIG_ARGS QueryConfigArgs = new CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);

            // The first escape reads the current topology; the scaling query is sent only if this
            // call succeeds and reports at least one path.
            ntStatus = DriverInterface<CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(escHeader, ref QueryConfigArgs);
            uint numPaths = QueryConfigArgs.stTopology.ulNumOfPaths;
            if (ntStatus == NativeMethods.NTStatus.Success && numPaths > 0)
            {
                for (int pathIndex = 0; pathIndex < numPaths; pathIndex++)
                {
                    // Every path, not only the requested one, is marked for a scaling query before
                    // the topology is sent back.
                    QueryConfigArgs.stTopology.stPathInfo[pathIndex].eModeInfoType = CUI_ESC_MODE_INFO_TYPE.MODE_INFO_SCALING_QUERIED;
                }

                escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_COMPENSATION_IN_TOPOLOGY);
                // The same structure carries the request and receives the reply; the search below
                // runs on the structure as it stands after this call, whatever status it returns.
                ntStatus = DriverInterface<CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(escHeader, ref QueryConfigArgs);

                for (int pathIndex = 0; pathIndex < numPaths; pathIndex++)
                {
                    // The first path whose target id equals displayID ends the search; its current
                    // X and Y custom scaling values are returned, and bEnabled is set only when
                    // the path's current compensation is custom scaling.
                    if (QueryConfigArgs.stTopology.stPathInfo[pathIndex].ulTargetId == displayID)
                    {
                        // supported
                        scaling.bSupported = true;
                        scaling.displayID = displayID;
                        scaling.customScalingX = QueryConfigArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.CustomCompX.ulCurrentCustomScaling;
                        scaling.customScalingY = QueryConfigArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.CustomCompY.ulCurrentCustomScaling;

                        if (QueryConfigArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.usCompensation == (ushort)DisplayDiagnostic.COMPENSATIONProperties.COMPENSATION_CUSTOM_SCALING)
                            scaling.bEnabled = true;

                        return scaling;
                    }
                }
            }

            // not supported
            scaling.bSupported = false;
            // Reached when the topology query fails, reports no paths, or has no path targeting
            // displayID; every field is set, so the result never carries leftover values.
            scaling.displayID = displayID;
            scaling.customScalingX = 0;
            scaling.customScalingY = 0;
            scaling.bEnabled = false;
            return scaling;
        }

        public override NativeMethods.NTStatus SetCustomScaling(CustomScaling scaling, ScalingOps scalingOps)
        {
            // A null argument is logged and rejected with ArgumentNullException before any escape
            // is sent.
            if (scaling == null)
            {
                LoggingServices.Instance.WriteLine<NativeMethods.NTStatus>("SetCustomScaling. Null", LogLevel.Error);
                throw new ArgumentNullException("scaling");
            }

            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.NotImplemented;

            //Custom Scaling
            CUI_ESC_SET_CUSTOM_SCALING_ARGS args = new CUI_ESC_SET_CUSTOM_SCALING_ARGS();

            args.ulDisplayUID = scaling.displayID;
            // ToggleOn applies the caller's X and Y values, and ToggleOff disables. Every other
            // ScalingOps value enables custom scaling without setting X or Y, so those fields keep
            // whatever the new structure holds.
            if (scalingOps == ScalingOps.ToggleOn)
            {
                args.eCustomScalingOpType = CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_APPLY;
                args.ulCustomScalingX = scaling.customScalingX;
                args.ulCustomScalingY = scaling.customScalingY;
            }
            else if (scalingOps == ScalingOps.ToggleOff)
            {
                args.eCustomScalingOpType = CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_DISABLE;
            }
            else
            {
                args.eCustomScalingOpType = CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_ENABLE;
            }

            // The driver's status is returned as it is; unlike SetCollageStatus, no error field in
            // the reply is inspected.
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_SET_CUSTOM_SCALING);
            ntStatus = DriverInterface<CUI_ESC_SET_CUSTOM_SCALING_ARGS>.InvokeDriverEscape(escHeader, ref args);

            return ntStatus;
        }
    }
}
