/*
 * Reads, adds and removes the driver's custom display modes for a display through escape calls,
 * logs their timing fields, stores the global 3D settings in the registry, and gets or sets the
 * AVI infoframe. Custom modes travel to and from the driver as a fixed args header followed by a
 * packed array of CUI_ESC_CUSTOM_MODE records, each tagged as standard or detailed.
 * QueryCustomModesFromDriver is the shared reader that DumpCustomModes, FindCustomResolutions and
 * GetCustomModes all start from. Removal first finds the matching modes by width and height,
 * rewrites detailed ones as standard records, and then sends them back in the same
 * header-plus-array layout.
 */
using System;
using System.Linq;
using IXROREL.CommonLibrary.Model.Display;    //// For Enum:DispModeError
using System.Windows;
using Microsoft.Win32;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using IXROREL.CommonLibrary.Logging;
using MIVOVEX.ML.BackgroundSysTray.Display;
using CustomModeType = MIVOVEX.ML.BackgroundSysTray.Display.CustomModeType;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public partial class EscapeCallGen9 : EscapeCall
    {
        //// Dump Standard Mode Info
        private void DumpStandardMode(EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE modeInfo)
        {
            // Writes each field of the standard mode as one DEBUG line between start and end
            // markers, so the whole record can be picked out of the log as a block.
            LoggingServices.Instance.WriteLine<SystrayAppContext>("***** Start: Basic Custom Mode Info ***** ", LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("XRes                 = " + modeInfo.usXRes, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("YRes                 = " + modeInfo.usYRes, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Bpp Mask             = " + modeInfo.ucBppMask, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Refresh Rate         = " + modeInfo.ucRRValue, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Scan Type Mask       = " + modeInfo.ucScanTypeMask, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Timing Standard      = " + modeInfo.eTimingStd, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Under Scan Percent   = " + modeInfo.ucUnderScanPerct, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Interlaced           = " + modeInfo.bInterlaced, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("***** End: Basic Custom Mode Info ***** ", LogLevel.DEBUG);
        }

        //// Dump Custom Mode Info
        private void DumpDetailMode(EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE modeInfo)
        {
            // Uses the same block format as DumpStandardMode, but for the detailed timing record:
            // active size, porches, sync widths, scan rates and polarities for both axes.
            LoggingServices.Instance.WriteLine<SystrayAppContext>("***** Start: Advanced Custom Mode Info ***** ", LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usHActive            = " + modeInfo.usHActive, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usHFrontPorch        = " + modeInfo.usHFrontPorch, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usHBackPorch         = " + modeInfo.usHBackPorch, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usHSyncWidth         = " + modeInfo.usHSyncWidth, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usHScanRate          = " + modeInfo.usHScanRate, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("bHSyncPolarity       = " + modeInfo.bHSyncPolarity, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usVActive            = " + modeInfo.usVActive, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usVFrontPorch        = " + modeInfo.usVFrontPorch, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usVBackPorch         = " + modeInfo.usVBackPorch, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usVSyncWidth         = " + modeInfo.usVSyncWidth, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("usVScanRate          = " + modeInfo.usVScanRate, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("bVSyncPolarity       = " + modeInfo.bVSyncPolarity, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("ucBppMask            = " + modeInfo.ucBppMask, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("ucPolarityMask       = " + modeInfo.ucPolarityMask, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("Interlaced           = " + modeInfo.bInterlaced, LogLevel.DEBUG);
            LoggingServices.Instance.WriteLine<SystrayAppContext>("***** End: Advanced Custom Mode Info ***** ", LogLevel.DEBUG);
        }

        //// Dumping Custom Modes from Driver
        public void DumpCustomModes(int displayID)
        {
            // Starting array of 10 entries; QueryCustomModesFromDriver replaces it with one sized
            // to the driver's count whenever the driver reports at least one mode without error.
            EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] customModes = new EscapeCallGen9.CUI_ESC_CUSTOM_MODE[10];

            uint modeCounts = QueryCustomModesFromDriver(displayID, ref customModes);

            for (int i = 0; i < modeCounts; i++)
            {
                // Records with any type tag other than standard or detailed fall through both
                // branches and are not logged.
                if (customModes[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE standardMode = customModes[i].GetStandardMode();
                    DumpStandardMode(standardMode);

                } //// if
                else if (customModes[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE detailMode = customModes[i].GetDetailedMode();
                    DumpDetailMode(detailMode);
                } //// if
            } //// for
        }

        //// Query Custom Modes.
        private uint QueryCustomModesFromDriver(int displayID, ref EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] customModes)
        {
            NativeMethods.NTStatus result = NativeMethods.NTStatus.Success;

            // First escape: only the display ID is filled in, so the driver answers with the
            // number of custom modes and a status code, not with the modes themselves.
            EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS getCustomModes = new EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS();

            getCustomModes.ulDisplayID = displayID;

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_CUSTOM_MODES);

            // The args struct is passed by ref, so ulNumberOfCustomModes and eReturnValue below
            // are read from what the driver wrote back.
            result = DriverInterface<EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS>.InvokeDriverEscape(escHeader, ref getCustomModes);

            // The second, larger call is made only when the escape succeeded, the driver reported
            // no error and there is at least one mode; with zero modes nothing more is read and 0
            // is returned.
            if (result == NativeMethods.NTStatus.Success && getCustomModes.ulNumberOfCustomModes > 0 && getCustomModes.eReturnValue == CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR)
            {
                // Replaces the caller's array with one of exactly the reported size; any slot
                // whose record has an unknown type tag keeps its default value.
                customModes = new EscapeCallGen9.CUI_ESC_CUSTOM_MODE[getCustomModes.ulNumberOfCustomModes];

                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCustomMode. Num Custom Modes Found = " + getCustomModes.ulNumberOfCustomModes, LogLevel.INFO);
                // Both sizes come from the marshalled layouts, so these structs must match the
                // layout the driver uses for the header and for one mode record.
                uint getCustomModeStructSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_GET_CUSTOM_MODES_ARGS));
                uint customModeStructSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_CUSTOM_MODE));

                byte[] getResolutionByteArray = DriverInterface<EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetByteArray(getCustomModes);

                RAWDATA rawData = new RAWDATA();

                // The buffer holds the header followed by one record per mode; for 3 modes its
                // size is the header size plus three record sizes.
                rawData.dwSize = (getCustomModeStructSize + (customModeStructSize * getCustomModes.ulNumberOfCustomModes));
                rawData.rawData = new byte[rawData.dwSize];
                // The header, still holding the display ID and the count from the first call, is
                // placed at the start of the buffer so the driver sees which display is meant and
                // how many records follow.
                Array.Copy((Array)getResolutionByteArray, rawData.rawData, getCustomModeStructSize);

                // Second escape with the same function code, this time through the raw-buffer path
                // so the driver can fill the mode records after the header.
                result = GetRawData(CUI_COM_FUNCTIONS.SB_ESC_GET_CUSTOM_MODES, ref rawData);

                if (result == NativeMethods.NTStatus.Success)
                {
                    // Re-reads the header from the returned buffer; the loop bound below and the
                    // count this method returns both come from this refreshed header.
                    Array.Copy(rawData.rawData, 0, getResolutionByteArray, 0, getCustomModeStructSize);
                    getCustomModes = DriverInterface<EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetStructure(getResolutionByteArray);

                    byte[] customModeptr = new byte[customModeStructSize];
                    // Records start right after the header, and mode i is read from offset header
                    // size + i × record size; with a header of H bytes, the second record begins
                    // at H plus one record size.
                    int currentIndex = Convert.ToInt32(getCustomModeStructSize);
                    for (int i = 0; i < getCustomModes.ulNumberOfCustomModes; i++)
                    {
                        // Each record is copied into a scratch buffer of one record size and
                        // unmarshalled on its own.
                        Array.Copy(rawData.rawData, currentIndex, customModeptr, 0, customModeStructSize);
                        EscapeCallGen9.CUI_ESC_CUSTOM_MODE customMode = DriverInterface<EscapeCallGen9.CUI_ESC_CUSTOM_MODE>.GetStructure(customModeptr);

                        // Both known types are stored unchanged; the tag only decides whether the
                        // record is kept or is logged as invalid.
                        if (customMode.eCustomModeType == EscapeCallGen9.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                        {
                            customModes[i] = customMode;
                        } //// if
                        else if (customMode.eCustomModeType == EscapeCallGen9.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                        {
                            customModes[i] = customMode;
                        } //// if
                        else
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCustomMode. invalid Custom mode retreived from Driver", LogLevel.DEBUG);
                        }

                        currentIndex += (int)customModeStructSize; //// Moving current data pointer to next customMode. 
                    } //// For
                } //// if
            }
            else if (getCustomModes.eReturnValue != CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR)
            {
                // Reached when the first call reported a driver error code; a zero count with no
                // error code, or a failed escape with no error code, returns without logging.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCustomMode. Error Code = " + getCustomModes.eReturnValue, LogLevel.DEBUG);
            } //// else if

            // Returns the count from the last header read on every path, whether or not the modes
            // themselves were read into the array.
            return getCustomModes.ulNumberOfCustomModes;
        }

        //// get Display error code from CUI_ESC_CUSTOM_MODE_ERRORCODES
        private DispModeError GetDisplayError(EscapeCallGen9.CUI_ESC_CUSTOMMODE_ERRORCODES driverError)
        {
            // Any code that is not listed in the switch keeps the GENERAL_ERR default.
            DispModeError error = DispModeError.GENERAL_ERR;
            switch (driverError)
            {
                // Any duplicate, whether it matches an existing standard custom mode, a detailed
                // custom mode or a non-custom mode, is reported as ALREADY_ENABLED.
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS:
                    error = DispModeError.ALREADY_ENABLED;
                    break;

                // Refresh-rate and timing rejections both map to NO_MATCHING_TIMING_AVAILABLE.
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_REFRESH_RATE:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_TIMING:
                    error = DispModeError.NO_MATCHING_TIMING_AVAILABLE;
                    break;

                // Bad parameters, insufficient memory and the undefined code are all reported as
                // UNSUCCESSFUL.
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INVALID_PARAMETER:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNDEFINED_ERROR_CODE:
                    error = DispModeError.UNSUCCESSFUL;
                    break;

                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR:
                    error = DispModeError.NO_ERROR;
                    break;
            }

            return error;
        }

        //// Add Custom Resolution
        public override DispModeError AddCustomResolution(MIVOVEX.ML.BackgroundSysTray.Display.EscapeCustomMode escapeCustomMode)
        {
            // Defaults to GENERAL_ERR; every path below overwrites it before returning.
            DispModeError result = DispModeError.GENERAL_ERR;

            NativeMethods.NTStatus st = NativeMethods.NTStatus.Success;

            EscapeCallGen9.CUI_ESC_ADD_CUSTOM_MODE_ARGS addCustomMode = new EscapeCallGen9.CUI_ESC_ADD_CUSTOM_MODE_ARGS();

            addCustomMode.ulDisplayID = escapeCustomMode.displayID;

            // The caller's modeType picks which of the two payloads in escapeCustomMode is read;
            // the other payload is ignored.
            if (escapeCustomMode.modeType == CustomModeType.Gen9_BasicCustomMode)
            {
                EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE stdMode = new EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE();
                stdMode.Set(escapeCustomMode.gen9BasicMode);
                // The type tag is set along with the payload so the driver, and any later read of
                // this record, know which layout it carries.
                addCustomMode.stCustomMode.eCustomModeType = CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE;
                addCustomMode.stCustomMode.SetStandardMode(stdMode);
            } //// if
            else if (escapeCustomMode.modeType == CustomModeType.Gen9_AdvanceCustomMode)
            {
                EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE detailedMode = new EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE();
                detailedMode.Set(escapeCustomMode.gen9AdvancedMode);
                addCustomMode.stCustomMode.eCustomModeType = CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE;
                addCustomMode.stCustomMode.SetDetailedMode(detailedMode);
            } //// else if
            else
            {
                // Any other modeType returns PARAMETERS_INVALID without calling the driver.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("AddCustomResolution. Invalid Input", LogLevel.DEBUG);
                result = DispModeError.PARAMETERS_INVALID;
                return result;
            } //// else

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_ADD_CUSTOM_MODE);

            // A single escape: the args struct carries the new mode in and brings the driver's
            // status code back in eReturnValue.
            st = DriverInterface<EscapeCallGen9.CUI_ESC_ADD_CUSTOM_MODE_ARGS>.InvokeDriverEscape(escHeader, ref addCustomMode);

            // The driver's code is mapped through GetDisplayError; for example,
            // STANDARD_CUSTOM_MODE_EXISTS becomes ALREADY_ENABLED, and only NO_ERROR gives
            // success.
            if (st != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("AddCustomResolution. Escape status = " + st, LogLevel.DEBUG);
                result = DispModeError.GENERAL_ERR;
            } //// if
            else if (addCustomMode.eReturnValue != CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("AddCustomResolution. Error Code = " + addCustomMode.eReturnValue, LogLevel.DEBUG);
                result = GetDisplayError(addCustomMode.eReturnValue);
            } //// if
            else 
            {
                result = DispModeError.NO_ERROR;
            } //// else                       

            return result;
        }

        //// finds custom modes based on resolution passed
        private int FindCustomResolutions(int displayID, ushort width, ushort height, ref EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] foundModes)
        {
            int matchingCustomModeCounts = 0;

            // A one-element array is enough here, because QueryCustomModesFromDriver replaces it
            // when modes are found.
            EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] data = new CUI_ESC_CUSTOM_MODE[1];
            uint customModeCounts = QueryCustomModesFromDriver(displayID, ref data);

            for (int i = 0; i < customModeCounts; i++)
            {
                if (data[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE stdMode = data[i].GetStandardMode();
                    // Standard records match on usXRes and usYRes only; refresh rate and depth are
                    // not compared, so several modes of the same size can all match.
                    if ((stdMode.usXRes == width) && (stdMode.usYRes == height))
                    {
                        foundModes[matchingCustomModeCounts].eCustomModeType = CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE;
                        foundModes[matchingCustomModeCounts].SetStandardMode(stdMode);
                        matchingCustomModeCounts++;

                        // Grows the array so that one free slot always follows the last match;
                        // foundModes must therefore start with at least one element, and it ends
                        // one longer than the count returned.
                        Array.Resize(ref foundModes, matchingCustomModeCounts + 1);
                    } //// if
                } //// if
                else if (data[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE detailedMode = data[i].GetDetailedMode();
                    // Detailed records match on active width and height only.
                    if ((detailedMode.usHActive == width) && (detailedMode.usVActive == height))
                    {
                        foundModes[matchingCustomModeCounts].eCustomModeType = CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE;
                        foundModes[matchingCustomModeCounts].SetDetailedMode(detailedMode);
                        matchingCustomModeCounts++;

                        Array.Resize(ref foundModes, matchingCustomModeCounts + 1);
                    } //// if
                } //// else if                
            } //// for

            // Returns the number of matches, not the array length; for example, two matches leave
            // foundModes with three elements.
            return matchingCustomModeCounts;
        }

        /// <summary>
        /// Rewrites detailed records in place as standard ones built from the active size, depth
        /// mask, scan type mask and refresh rate, so the removal request carries only standard
        /// records.
        /// </summary>
        private void ConvertDetailModeToStandardMode(ref EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] modeData, int modeCount)
        {
            // Only the first modeCount entries are touched, and standard records pass through
            // unchanged.
            for (int i = 0; i < modeCount; i++)
            {
                if (modeData[i].eCustomModeType != CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    if (modeData[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                    {
                        EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE d = modeData[i].GetDetailedMode();
                        EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE s = new EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE();
                        s.ucBppMask = d.ucBppMask;
                        s.usXRes = d.usHActive;
                        s.usYRes = d.usVActive;
                        // Refresh rate is the vertical scan rate divided by 100 with the fraction
                        // dropped; for example, 6000 gives 60 and 5994 gives 59.
                        s.ucRRValue = (byte)(d.usVScanRate / 100);
                        s.ucScanTypeMask = d.ucScanTypeMask;

                        //// Converting it to STANDARD MODE as Driver to REMOVE.
                        modeData[i].Clear();
                        modeData[i].SetStandardMode(s);
                    }
                } //// if
            } //// for
        }

        //// Remove Driver Custom Resolution
        public override DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height)
        {
            DispModeError result = DispModeError.GENERAL_ERR;

            // Starts with one slot; FindCustomResolutions grows the array as it finds matches.
            EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] toRemoveMode = new EscapeCallGen9.CUI_ESC_CUSTOM_MODE[1];
            // Every mode with this width and height is removed in one request, whatever its
            // refresh rate or type.
            int matchingModes = FindCustomResolutions(displayID, width, height, ref toRemoveMode);

            if (matchingModes > 0)
            {
                EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS getCustomModes = new EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS();

                getCustomModes.ulDisplayID = displayID;
                // The header count tells the driver how many mode records follow the header in the
                // buffer.
                getCustomModes.ulNumberOfCustomModes = (uint)matchingModes;

                // Detailed matches must be converted before packing, because the packed bytes are
                // taken from toRemoveMode as it stands after this call.
                ConvertDetailModeToStandardMode(ref toRemoveMode, matchingModes);

                uint getCustomModeStructSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_GET_CUSTOM_MODES_ARGS));
                uint customModeStructSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_CUSTOM_MODE));
                // Total size of all mode records; three matches take three record sizes.
                uint allCustomModeStructSize = (uint)(Marshal.SizeOf(typeof(CUI_ESC_CUSTOM_MODE)) * (matchingModes));

                byte[] getResolutionByteArray = DriverInterface<EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetByteArray(getCustomModes);

                byte[] customModeBytes = new byte[allCustomModeStructSize];
                // Packs each record back to back at offset i × record size, the same layout that
                // the query path reads.
                for (int i = 0; i < matchingModes; i++)
                {
                    byte[] modeBytes = DriverInterface<CUI_ESC_CUSTOM_MODE>.GetByteArray(toRemoveMode[i]);

                    int offset = (int)customModeStructSize * i;
                    Array.Copy(modeBytes, 0, customModeBytes, offset, customModeStructSize);
                } //// for

                RAWDATA rawData = new RAWDATA();
                // The buffer size is the header plus all records, matching the layout used when
                // reading modes.
                rawData.dwSize = (getCustomModeStructSize + (allCustomModeStructSize));
                rawData.rawData = new byte[rawData.dwSize];

                Array.Copy(getResolutionByteArray, 0, rawData.rawData, 0, getCustomModeStructSize);
                // The records start immediately after the header.
                Array.Copy(customModeBytes, 0, rawData.rawData, getCustomModeStructSize, allCustomModeStructSize);

                // Sent through the raw-buffer path with the remove function code.
                NativeMethods.NTStatus st = GetRawData(CUI_COM_FUNCTIONS.SB_ESC_REMOVE_CUSTOM_MODE, ref rawData);

                // The driver's status is read back from the header at the start of the returned
                // buffer.
                Array.Copy(rawData.rawData, getResolutionByteArray, getCustomModeStructSize);
                EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS getCustomModesret = DriverInterface<EscapeCallGen9.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetStructure(getResolutionByteArray);

                // A driver code other than NO_ERROR is logged and mapped through GetDisplayError,
                // in the same way as when adding a mode.
                if (st != NativeMethods.NTStatus.Success)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("RemoveCustomResolution. Escape status = " + st, LogLevel.DEBUG);
                    result = DispModeError.GENERAL_ERR;
                } //// if
                else if (getCustomModesret.eReturnValue != CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("RemoveCustomResolution. Error Code = " + getCustomModesret.eReturnValue, LogLevel.DEBUG);
                    result = GetDisplayError(getCustomModesret.eReturnValue);
                } //// if
                else 
                {
                    result = DispModeError.NO_ERROR;
                } //// else
            } //// if
            else
            {
                // When no mode matches, nothing is sent to the driver and UNSUCCESSFUL is
                // returned.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("RemoveCustomResolution. Mode not found.", LogLevel.DEBUG);
                result = DispModeError.UNSUCCESSFUL;
            } //// else

            return result;
        }

        //// get custom MODES from driver
        public override uint GetCustomModes(int displayID, ref MIVOVEX.ML.BackgroundSysTray.Display.EscapeCustomMode[] customModes)
        {
            // A one-element array is enough here, because the query replaces it when modes exist.
            EscapeCallGen9.CUI_ESC_CUSTOM_MODE[] newCustomModes = new CUI_ESC_CUSTOM_MODE[1];
            uint modeCount = QueryCustomModesFromDriver(displayID, ref newCustomModes);

            // The output array is sized to the returned count and replaces whatever array the
            // caller passed in.
            customModes = new MIVOVEX.ML.BackgroundSysTray.Display.EscapeCustomMode[modeCount];

            for (int i = 0; i < modeCount; i++)
            {
                // Every entry gets the display ID; an entry whose record has an unknown type tag
                // gets no other field set.
                customModes[i].displayID = displayID;

                // The type tag decides both modeType and which of the two payload fields is
                // filled.
                if (newCustomModes[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_STANDARD_CUSTOM_MODE standardMode = newCustomModes[i].GetStandardMode();
                    customModes[i].modeType = CustomModeType.Gen9_BasicCustomMode;
                    customModes[i].gen9BasicMode = standardMode.Get();
                } //// if
                else if (newCustomModes[i].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    EscapeCallGen9.CUI_ESC_DETAILED_CUSTOM_MODE detailedMode = newCustomModes[i].GetDetailedMode();
                    customModes[i].modeType = CustomModeType.Gen9_AdvanceCustomMode;
                    customModes[i].gen9AdvancedMode = detailedMode.Get();
                } //// else if
            } //// for

            return modeCount;
        }

        //// Get D3Dglobal settings from Registry
        public override bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings)
        {
            object data = null;

            // Reads the binary value from the current user's hive; when the value is missing, the
            // method returns false and leaves the caller's settings untouched.
            data = RegistryService.ReadHKCU(
                "3D",
                "Global",
                true);

            if (data == null)
            {
                return false;
            } //// if

            // The stored bytes are unmarshalled as D3DGlobalSettingsGen9, the same layout that
            // SetD3DGlobalSettings writes.
            byte[] byteData = (byte[])data;
            EscapeCallGen9.D3DGlobalSettingsGen9 d3DGlobalSettingsGen9 = DriverInterface<EscapeCallGen9.D3DGlobalSettingsGen9>.GetStructure(byteData);
            // Only these two fields are copied out; the rest of the caller's struct keeps its
            // values.
            d3DGlobalSettings.ApplicationOptimalModeEnable = d3DGlobalSettingsGen9.ApplicationOptimalModeEnable;
            d3DGlobalSettings.ApplicationProfileExist = d3DGlobalSettingsGen9.ApplicationProfileExist;
            return true;
        }

        //// Set D3Dglobal settings to Registry
        public override bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings)
        {
            EscapeCallGen9.D3DGlobalSettingsGen9 d3DGlobalSettingsGen9 = new EscapeCallGen9.D3DGlobalSettingsGen9();

            //// Current Application profile does not have Generic 
            //// AIL so AIL_ENABLE is hardcoded for now.
            d3DGlobalSettingsGen9.ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE;
            // Only ApplicationProfileExist is taken from the input.
            d3DGlobalSettingsGen9.ApplicationProfileExist = d3DGlobalSettings.ApplicationProfileExist;
            // The struct is serialized once, so the current-user and machine-wide values written
            // below hold identical bytes.
            byte[] byteData = DriverInterface<EscapeCallGen9.D3DGlobalSettingsGen9>.GetByteArray(d3DGlobalSettingsGen9);

            // Written to the current user's hive first, which is the hive GetD3DGlobalSettings
            // reads back.
            RegistryService.WriteHKCU(
                "3D",
                "Global",
                byteData, RegistryValueKind.Binary, true
                );

            // The machine-wide copy is written second, with the same bytes.
            RegistryService.WriteHKLM(
                "3D",
                "Global",
                byteData, RegistryValueKind.Binary, true
                );

            // Returns true whenever both writes return without throwing.
            return true;
        }

        //// Sends Packets to AVI infoframe
        private NativeMethods.NTStatus SendAVIFrameInfo(int displayID, ref EscapeCallGen9.CUI_ESC_AVI_INFOFRAME_CUSTOM aviInfoFrame, bool bSet = false)
        {
            // NotSupported is the status returned if anything throws before the escape returns.
            NativeMethods.NTStatus st = NativeMethods.NTStatus.NotSupported;
            try
            {
                EscapeCallGen9.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS getSetAviInfoFrame = new EscapeCallGen9.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS((uint)displayID);
                // This method fills in the GUID, command, type code and length itself, so callers
                // supply only the payload fields.
                aviInfoFrame.guid = CUI_ESC_AVI_INFOFRAME_GUID;
                aviInfoFrame.dwCommand = EscapeCallGen9.CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_GET;
                // bSet defaults to false, so a plain call reads the current infoframe, while
                // passing true sends the caller's frame to be set.
                if (bSet)
                    aviInfoFrame.dwCommand = EscapeCallGen9.CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_SET;

                aviInfoFrame.uiTypeCode = EscapeCallGen9.CUI_ESC_HDMI_INFO_TYPE.CUI_ESC_AVI_TYPE;
                // The length is the marshalled size of the whole custom infoframe struct.
                aviInfoFrame.uiLength = (uint)Marshal.SizeOf(typeof(EscapeCallGen9.CUI_ESC_AVI_INFOFRAME_CUSTOM));
                // The filled frame is copied into the args struct, and that struct is what the
                // driver receives.
                getSetAviInfoFrame.Set(aviInfoFrame);

                GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM);

                st = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS>.InvokeDriverEscape(escHeader, ref getSetAviInfoFrame);

                // The driver's frame is copied back into the caller's ref argument only on
                // success; otherwise the argument keeps the header fields set above.
                if (st == NativeMethods.NTStatus.Success)
                    aviInfoFrame = getSetAviInfoFrame.AVIInfoFrame();
            } //// try 
            catch (Exception e)
            {
                // Exceptions are logged with the message and inner exception and are not rethrown,
                // so the caller gets whatever status st held at that point.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SendAVIFrameInfo. Exception:" + e.Message + e.InnerException, LogLevel.ERROR);
            } //// catch

            return st;
        }
    } //// class
} //// namespace
