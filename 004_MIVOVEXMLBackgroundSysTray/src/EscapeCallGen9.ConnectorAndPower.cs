/*
 * Translates between the display driver's escape structures and the app's display and power models
 * for one hardware generation. For HDMI, one escape fetches the AVI infoframe, and its flag bits
 * decide which connector features get filled. For power, every read and write goes through one
 * power-conservation escape, and OpType tells the driver which direction it is. Writes are
 * read-modify-write: a GET fills the whole argument block, one field changes, and the block goes
 * back as a SET. Feature words are unpacked into boolean structs and packed back bit by bit, and
 * per-plan results are stored in shared dictionaries that each query clears and refills.
 */
#region Using References

using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using IXROREL.CommonLibrary;
using IXROREL.CommonLibrary.Model.Display;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Power;


#endregion

namespace MIVOVEX.ML.BackgroundSysTray
{
    public partial class EscapeCallGen9 : EscapeCall
    {
        #region Public Methods

        /// <summary>
        /// Driver Escape Function call for getting AVI Frame  Info
        /// </summary>
        /// <param name="displayID">Display ID</param>
        /// <param name="connector">Connector features to fill</param>
        /// <returns></returns>    
        public override NativeMethods.NTStatus GetHDMIConectorInfo(int displayID, ref Display.ConnectorFeatures connector)
        {
            // Starts as NotSupported, so an exception before the escape returns still reports
            // failure; once the escape has returned, its status is kept even if a later step
            // throws and leaves connector partly filled.
            NativeMethods.NTStatus nTStatus = NativeMethods.NTStatus.NotSupported;
            try
            {
                CUI_ESC_AVI_INFOFRAME_CUSTOM avifInfo = new CUI_ESC_AVI_INFOFRAME_CUSTOM();
                // Nothing in connector is touched unless this read returns Success.
                nTStatus = SendAVIFrameInfo(displayID, ref avifInfo, false);
                if (nTStatus == NativeMethods.NTStatus.Success)
                {
                    // Each section is guarded by its own flag bit, so features the driver does not
                    // flag keep whatever values the caller passed in, including their Supported
                    // field.
                    if (avifInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT))
                    {
                        connector.displayProcessing.Supported = true;
                        // Values are OR'ed into CurrentITContent, never assigned, so bits already
                        // set by the caller stay; the result combines an Enable or Disable bit
                        // with one content-type bit.
                        if (avifInfo.bITContent == 1)
                        {
                            connector.displayProcessing.CurrentITContent |= Display.ITContent.Enable;
                        }
                        else
                        {
                            connector.displayProcessing.CurrentITContent |= Display.ITContent.Disable;
                        }
                        // Each capability byte must be exactly 1; any other value leaves that
                        // content type out of SupportedITContent.
                        if (avifInfo.stITContentCaps.bGraphicsContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= Display.ITContent.Graphics;

                        }
                        if (avifInfo.stITContentCaps.bPhotoContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= Display.ITContent.Photo;

                        }
                        if (avifInfo.stITContentCaps.bCinemaContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= Display.ITContent.Cinema;

                        }
                        if (avifInfo.stITContentCaps.bGameContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= Display.ITContent.Game;

                        }

                        // Example: bITContent 1 with type CINEMA gives CurrentITContent
                        // Enable|Cinema. NODATA and any unlisted type both fall back to Graphics.
                        switch (avifInfo.dwITContentType)
                        {

                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA:
                                connector.displayProcessing.CurrentITContent |= Display.ITContent.Graphics;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_PHOTO:
                                connector.displayProcessing.CurrentITContent |= Display.ITContent.Photo;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_CINEMA:
                                connector.displayProcessing.CurrentITContent |= Display.ITContent.Cinema;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME:
                                connector.displayProcessing.CurrentITContent |= Display.ITContent.Game;
                                break;
                            default:
                                connector.displayProcessing.CurrentITContent |= Display.ITContent.Graphics;
                                break;
                        }

                    }
                    if (avifInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE))
                    {
                        connector.quantizationRange.Supported = true;
                        // Cast directly, so the driver's numbering must match the QRange enum
                        // values.
                        connector.quantizationRange.CurrentQRange = (QRange)avifInfo.dwQuantRange;

                    }
                    if (avifInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO))
                    {
                        connector.aspectRatio.Supported = true;
                        // Supported ratios and the current ratio share one word: bits kept by the
                        // supported mask are shifted down 16, so a supported bit at position 16
                        // becomes flag bit 0, while the current value is masked in place without a
                        // shift.
                        uint parSupportedValue = (avifInfo.dwAspectRatio & CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES);
                        parSupportedValue >>= 16;
                        connector.aspectRatio.SupportedRatios = (AspectRatioFlags)parSupportedValue;
                        connector.aspectRatio.CurrentRatio = (AspectRatioFlags)(avifInfo.dwAspectRatio & CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK);
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets the status held at the time of the
                // throw.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHDMIConectorInfo. Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            return nTStatus;
        }

        /// <summary>
        /// Set twin of GetHDMIConectorInfo: reads the AVI infoframe, changes the sections marked
        /// Supported in connector (only those are flagged) and sends the frame back.
        /// </summary>
        public override NativeMethods.NTStatus SetHDMIConectorInfo(int displayID, Display.ConnectorFeatures connector)
        {
            CUI_ESC_AVI_INFOFRAME_CUSTOM avifInfo = new CUI_ESC_AVI_INFOFRAME_CUSTOM();
            NativeMethods.NTStatus nTStatus = SendAVIFrameInfo(displayID, ref avifInfo, false);
            if (nTStatus != NativeMethods.NTStatus.Success)
            {
                return nTStatus;
            }
            avifInfo.dwFlags = 0;
            if (connector.displayProcessing.Supported)
            {
                Display.ITContent content = connector.displayProcessing.CurrentITContent;
                avifInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT;
                avifInfo.bITContent = (byte)(content.HasFlag(Display.ITContent.Enable) ? 1 : 0);
                if (content.HasFlag(Display.ITContent.Game))
                {
                    avifInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME;
                }
                else if (content.HasFlag(Display.ITContent.Cinema))
                {
                    avifInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_CINEMA;
                }
                else if (content.HasFlag(Display.ITContent.Photo))
                {
                    avifInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_PHOTO;
                }
                else if (content.HasFlag(Display.ITContent.Graphics))
                {
                    avifInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GRAPHICS;
                }
            }
            if (connector.quantizationRange.Supported)
            {
                avifInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE;
                avifInfo.dwQuantRange = (CUI_ESC_INFOFRAME_QRANGE)connector.quantizationRange.CurrentQRange;
            }
            if (connector.aspectRatio.Supported)
            {
                avifInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO;
                avifInfo.dwAspectRatio = (avifInfo.dwAspectRatio & CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES) | ((uint)connector.aspectRatio.CurrentRatio & CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK);
            }
            return SendAVIFrameInfo(displayID, ref avifInfo, true);
        }

        internal NativeMethods.NTStatus GetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            // This initial value is always overwritten by the escape result and is never returned
            // as is.
            var returnCode = NativeMethods.NTStatus.InvalidDisplayAdapter;
            var header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_POWER_CONSERVATION);
          
            // The same escape serves reads and writes; the OpType, Operation and power source the
            // caller put in the struct decide what the driver does, and on return the struct holds
            // the driver's reply.
            returnCode = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(header, ref powerConsData, false);
          
            if (returnCode != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetPowerConservationData. Driver Escape Failed.", LogLevel.ERROR);
            }

            return returnCode;
        }

        internal NativeMethods.NTStatus SetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            var returnCode = NativeMethods.NTStatus.InvalidDisplayAdapter;
            var header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_POWER_CONSERVATION);

            // Identical to the call in GetPowerConservationData; it writes only because callers
            // set OpType to SET first, normally after a GET has filled the rest of the block.
            returnCode = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(header, ref powerConsData, false);
              
            if (returnCode != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("SetPowerConservationData. Driver Escape Failed.", LogLevel.ERROR);
            }

            return returnCode;

        }

        #endregion

        #region power Features

        /// <summary>
        /// Bit values 2 through 32768 each map to one feature; the value 1 and any bits above 32768
        /// are ignored, so they are lost on a round trip through the packing overload.
        /// </summary>
        public PowerFeatures ParsePowerFeatures(int features)
        {
            var pwrFeatures = new PowerFeatures
            {
                DPST = ((features & 2) != 0),
                LACE = ((features & 4) != 0),
                CXSR = ((features & 8) != 0),
                FBC = ((features & 16) != 0),
                GSV = ((features & 32) != 0),
                DPS = ((features & 64) != 0),
                RS = ((features & 128) != 0),
                PSR = ((features & 256) != 0),
                IPS = ((features & 512) != 0),
                SS = ((features & 1024) != 0),
                DFPS = ((features & 2048) != 0),
                ADT = ((features & 4096) != 0),
                PVQC = ((features & 8192) != 0),
                DCC = ((features & 16384) != 0),
                SLPM = ((features & 32768) != 0),

            };

            return pwrFeatures;

        }

        /// <summary>
        /// Inverse of the int overload: ORs in the bit of each true feature. Example: DPST and PSR
        /// true give 2 + 256 = 258. The result fits in a ushort because the highest bit used is
        /// 32768.
        /// </summary>
        public ushort ParsePowerFeatures(PowerFeatures powerFeatures)
        {
            int tempPowerFeatures = 0;

            tempPowerFeatures |= (powerFeatures.DPST) ? 2 : 0;
            tempPowerFeatures |= (powerFeatures.LACE) ? 4 : 0;
            tempPowerFeatures |= (powerFeatures.CXSR) ? 8 : 0;
            tempPowerFeatures |= (powerFeatures.FBC) ? 16 : 0;
            tempPowerFeatures |= (powerFeatures.GSV) ? 32 : 0;
            tempPowerFeatures |= (powerFeatures.DPS) ? 64 : 0;
            tempPowerFeatures |= (powerFeatures.RS) ? 128 : 0;
            tempPowerFeatures |= (powerFeatures.PSR) ? 256 : 0;
            tempPowerFeatures |= (powerFeatures.IPS) ? 512 : 0;
            tempPowerFeatures |= (powerFeatures.SS) ? 1024 : 0;
            tempPowerFeatures |= (powerFeatures.DFPS) ? 2048 : 0;
            tempPowerFeatures |= (powerFeatures.ADT) ? 4096 : 0;
            tempPowerFeatures |= (powerFeatures.PVQC) ? 8192 : 0;
            tempPowerFeatures |= (powerFeatures.DCC) ? 16384 : 0;
            tempPowerFeatures |= (powerFeatures.SLPM) ? 32768 : 0;

            return (ushort)tempPowerFeatures;
        }

        /// <summary>
        /// Packs like ParsePowerFeatures(PowerFeatures) except that the bit for powerFeatureTypes
        /// comes from enable instead of the struct. Example: a struct with only DPST true, enable
        /// true and type DPS gives 2 | 64 = 66; with enable false it gives 2 even if the struct's
        /// DPS is true.
        /// </summary>
        public ushort SetBitPowerFeatures(PowerFeatures powerFeatures, bool enable, PowerFeatureTypes powerFeatureTypes)
        {
            int tempPowerFeatures = 0;

            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.DPST ? enable ? 2 : 0 : powerFeatures.DPST ? 2 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.LACE ? enable ? 4 : 0 : powerFeatures.LACE ? 4 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.CXSR ? enable ? 8 : 0 : powerFeatures.CXSR ? 8 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.FBC ? enable ? 16 : 0 : powerFeatures.FBC ? 16 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.GSV ? enable ? 32 : 0 : powerFeatures.GSV ? 32 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.DPS ? enable ? 64 : 0 : powerFeatures.DPS ? 64 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.RS ? enable ? 128 : 0 : powerFeatures.RS ? 128 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.PSR ? enable ? 256 : 0 : powerFeatures.PSR ? 256 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.IPS ? enable ? 512 : 0 : powerFeatures.IPS ? 512 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.SS ? enable ? 1024 : 0 : powerFeatures.SS ? 1024 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.DFPS ? enable ? 2048 : 0 : powerFeatures.DFPS ? 2048 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.ADT ? enable ? 4096 : 0 : powerFeatures.ADT ? 4096 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.PVQC ? enable ? 8192 : 0 : powerFeatures.PVQC ? 8192 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.DCC ? enable ? 16384 : 0 : powerFeatures.DCC ? 16384 : 0;
            tempPowerFeatures |= powerFeatureTypes == PowerFeatureTypes.SLPM ? enable ? 32768 : 0 : powerFeatures.SLPM ? 32768 : 0;

            return (ushort)tempPowerFeatures;
        }

        private PowerPlanTypes ConvertPowerPlanFromDriver(PWRCONS_USER_POWER_PLAN plan)
        {
            // Plans the switch does not list fall back to BETTER_POWER_SAVINGS.
            PowerPlanTypes powerPlan = PowerPlanTypes.BETTER_POWER_SAVINGS;
            switch (plan)
            {
                case PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS:
                    powerPlan = PowerPlanTypes.BEST_POWER_SAVINGS;
                    break;
                case PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS:
                    powerPlan = PowerPlanTypes.BETTER_POWER_SAVINGS;
                    break;
                case PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS:
                    powerPlan = PowerPlanTypes.DISBALE_POWER_SAVINGS;
                    break;
                default:
                    break;
            }
            return powerPlan;
        }
        
        private PWRDPSPARAMS GetDPSParams(PWRCONS_DPS_PARAM param)
        {
            PWRDPSPARAMS dpsParams = new PWRDPSPARAMS();
            dpsParams.BaseLowRefreshRate = param.BaseLowRefreshRate;
            dpsParams.DpsParamsReturnCode = param.DpsParamsReturnCode;
            // The list always gets ten entries, in slot order 0 to 9, whatever NumOfRefreshRates
            // says; the count is copied separately.
            dpsParams.DpsRefreshRates = new List<uint>();
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate0);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate1);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate2);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate3);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate4);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate5);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate6);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate7);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate8);
            dpsParams.DpsRefreshRates.Add(param.DpsRefreshRate9);
            dpsParams.IsMFD = param.IsMFD;
            dpsParams.IsSupportForStaticDRRS = param.IsSupportForStaticDRRS;
            dpsParams.LastUserSelectedModeSetRR = param.LastUserSelectedModeSetRR;
            dpsParams.NumOfRefreshRates = param.NumOfRefreshRates;
            LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetDPSParams " + param.NumOfRefreshRates.ToString(), LogLevel.INFO);
            return dpsParams;
        }

        /// <summary>
        /// Read-modify-write of the DC feature policy: a GET fills the whole block, the DPS bit is
        /// replaced by value, and the block goes back as a SET. Example: an enabled word of 258
        /// with value true becomes 258 + 64 = 322. The AC policy is not touched. If the GET fails
        /// its status is returned and no SET is sent; otherwise the SET's status is returned.
        /// </summary>
        public override NativeMethods.NTStatus SetDRRS(bool value)
        {
           
            var pwrParams = new COM_ESC_POWER_CONSERVATION_ARGS();

            pwrParams.OldVersion = 0;
            pwrParams.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
            pwrParams.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
            pwrParams.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
            var getCode = GetPowerConservationData(ref pwrParams);
            if (getCode != NativeMethods.NTStatus.Success)
            {
                return getCode;
            }
            // Unpacking and repacking keeps the bits from 2 to 32768 as read; the value 1 and bits
            // above 32768 of the enabled word are not carried over.
            var features = ParsePowerFeatures((int)pwrParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
            features.DPS = value;
            pwrParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(features, value, PowerFeatureTypes.DPS);
            // OpType flips only after the GET, so the rest of the block the driver filled is sent
            // back unchanged.
            pwrParams.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref pwrParams);
        }

        /// <summary>
        /// On this path LACE is reported as unsupported and off, and setting it returns
        /// Unsuccessful without calling the driver.
        /// </summary>
        public override NativeMethods.NTStatus SetLace(bool enable)
        {
            return NativeMethods.NTStatus.Unsuccessful;
        }

        public override bool IsLaceSupported()
        {
            return false;
        }

        public override bool GetLace()
        {
            return false;
        }

        /// <summary>
        /// Same read-modify-write of the DC policy as SetDRRS, but only BaseLowRefreshRate in the
        /// DPS parameters changes; value is passed on as given, with no range check here.
        /// </summary>
        public override NativeMethods.NTStatus SetDRRSLevel(uint value)
        {
           
            var pwrParams = new COM_ESC_POWER_CONSERVATION_ARGS();

            pwrParams.OldVersion = 0;
            pwrParams.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
            pwrParams.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
            pwrParams.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
            var getCode = GetPowerConservationData(ref pwrParams);
            if (getCode != NativeMethods.NTStatus.Success)
            {
                return getCode;
            }
            pwrParams.OpParameters.FeatureSettingsParam.DpsParams.BaseLowRefreshRate = value;
            pwrParams.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref pwrParams );
        }

        public override bool GetConnectedStandbyStatus()
        {          
            // Any value other than exactly 1, including this starting 0, makes the method report
            // false.
            uint value = 0;
            MIVOVEXRegAccess accessStruct = new MIVOVEXRegAccess();
            accessStruct.ValueName = "ConnectedStandbyPlatform";
            accessStruct.Location = MIVOVEXRegLocation.CUI_ESC_WIN10XVP;
            // Four bytes is the size of a DWORD value.
            accessStruct.Size = 4;
            GetRegistryDWORD(accessStruct, ref value);
            if (value == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Queries one power source and plan. The outer and inner power-source fields both start at
        /// AC and switch together to DC only for batteryPower, so any other PowerCharge value is
        /// read as AC.
        /// </summary>
        private Power_Features GetFeaturesFromDriver(PowerCharge powerSrc, PWRCONS_USER_POWER_PLAN planType, bool returnEnabledFeatures)
        {
            Power_Features tempFeatures = new Power_Features();
            int features = 0;
            NativeMethods.NTStatus returnCode = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                PWRCONS_OP_FEATURE_SETTINGS_PARAM param2 = new PWRCONS_OP_FEATURE_SETTINGS_PARAM();
                COM_ESC_POWER_CONSERVATION_ARGS powerConsData2 = new COM_ESC_POWER_CONSERVATION_ARGS();
                powerConsData2.OldVersion = 0;
                powerConsData2.OpParameters.FeatureSettingsParam.PwrSrcType = PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                powerConsData2.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
                powerConsData2.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
                powerConsData2.PwrSrcType = PWR_SRC_FLAG.PWR_AC;

                if (powerSrc == PowerCharge.batteryPower)
                {
                    powerConsData2.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
                    powerConsData2.OpParameters.FeatureSettingsParam.PwrSrcType = PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                }
                powerConsData2.OpParameters.FeatureSettingsParam.PowerPlan = planType;
                returnCode = GetPowerConservationData(ref powerConsData2);
                if (returnCode == NativeMethods.NTStatus.Success)
                {
                    param2 = powerConsData2.OpParameters.FeatureSettingsParam;
                    features = (int)param2.Policy.Supported.PowerFeatures;
                    // Overwrites the shared supportedFeatures field on every successful call, even
                    // when enabled features are requested, so after GetSupportedFeatures or
                    // GetEnabledFeatures it holds the set for the last plan queried.
                    supportedFeatures = ParsePowerFeatures(features);
                    // DPS counts as supported only if the driver also reports static DRRS support;
                    // the enabled set is not adjusted this way.
                    if (powerConsData2.OpParameters.FeatureSettingsParam.DpsParams.IsSupportForStaticDRRS == 0)
                    {
                        supportedFeatures.DPS = false;
                    }
                    features = (int)param2.Policy.Enabled.PowerFeatures;
                    PowerFeatures enabledPowerFeatures = ParsePowerFeatures(features);
                    // EPSM comes from IsEPSMEnabled for the enabled view and from IsEPSMSupported
                    // for the supported view; the DPST levels and DPS parameters are filled the
                    // same way in both.
                    if (returnEnabledFeatures)
                    {
                        tempFeatures = ConvertPowerFeaturesStructure(enabledPowerFeatures);
                        tempFeatures.EPSM = (powerConsData2.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled == 1) ? true : false;
                    }
                    else
                    {
                        tempFeatures = ConvertPowerFeaturesStructure(supportedFeatures);
                        tempFeatures.EPSM = (powerConsData2.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMSupported == 1) ? true : false;
                    }
                    tempFeatures.DPSTLevel = (int)powerConsData2.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel;
                    tempFeatures.NumDPSTLevels= (int)powerConsData2.OpParameters.FeatureSettingsParam.DpstParams.NumOfAvailableAggrLevel;
                    tempFeatures.DPSPARAMS = GetDPSParams(powerConsData2.OpParameters.FeatureSettingsParam.DpsParams);
                }
                else
                {
                    // On failure or exception the default Power_Features is returned, so callers
                    // cannot tell a failed query from a plan with every feature off.
                    LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetFeaturesFromDriver. Driver Escape Failed.", LogLevel.ERROR);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetFeaturesFromDriver" + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            return tempFeatures;
        }

        /// <summary>
        /// Copies field by field, Reserved included; a feature added to one struct must be added
        /// here too, or it reads as its default.
        /// </summary>
        private Power_Features ConvertPowerFeaturesStructure(PowerFeatures features)
        {
            Power_Features powerFeatures = new Power_Features()
            {
                ADT = features.ADT,
                CXSR = features.CXSR,
                DCC = features.DCC,
                DFPS = features.DFPS,
                DPS = features.DPS,
                DPST = features.DPST,
                FBC = features.FBC,
                GSV = features.GSV,
                IPS = features.IPS,
                LACE = features.LACE,
                PSR = features.PSR,
                PVQC = features.PVQC,
                Reserved = features.Reserved,
                RS = features.RS,
                SLPM = features.SLPM,
                SS = features.SS,
            };
            return powerFeatures;
        }
        #endregion

        #region GetSupportedFeatures
        public override Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType)
        {
            // The returned dictionary is this field, not a copy, so the next call clears and
            // refills the same instance a caller may still hold.
            _supportedFeatures.Clear();
            try
            {
                // On connected-standby platforms only the BETTER plan is queried and stored;
                // otherwise all three plans are, each through its own driver escape.
                if (!GetConnectedStandbyStatus())
                {
                    var bestPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, false);
                    var betterPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    var disablePowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, false);
                    // Keys pair the requested power source with the plan, so after a call the
                    // dictionary holds no entries for the other power source.
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.BEST_POWER_SAVINGS)] = bestPowerSvngs;
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.BETTER_POWER_SAVINGS)] = betterPowerSvngs;
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.DISBALE_POWER_SAVINGS)] = disablePowerSvngs;
                }
                else
                {

                    var betterPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.BETTER_POWER_SAVINGS)] = betterPowerSvngs;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetSupportedFeatures." + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            return _supportedFeatures;
        }
        #endregion

        #region GetEnabledFeatures
        /// <summary>
        /// Mirror of GetSupportedFeatures with returnEnabledFeatures true, filling
        /// _enabledFeatures; the same clearing, keying and connected-standby rules apply.
        /// </summary>
        public override Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType)
        {
            _enabledFeatures.Clear();
            try
            {
                // As in GetSupportedFeatures, connected standby limits the query to the BETTER
                // plan.
                if (!GetConnectedStandbyStatus())
                {
                    var bestPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, true);
                    var betterPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    var disablePowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, true);
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.BEST_POWER_SAVINGS)] = bestPowerSvngs;
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.BETTER_POWER_SAVINGS)] = betterPowerSvngs;
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.DISBALE_POWER_SAVINGS)] = disablePowerSvngs;
                }
                else
                {
                    var betterPowerSvngs = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.BETTER_POWER_SAVINGS)] = betterPowerSvngs;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("GetEnabledFeatures." + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            // Same instance as _enabledFeatures, so it is cleared when this method runs again.
            return _enabledFeatures;
        }
        #endregion
    }
}
