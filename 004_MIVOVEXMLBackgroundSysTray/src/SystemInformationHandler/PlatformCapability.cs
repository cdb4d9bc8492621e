/*
 * Answers platform capability questions for the tray. It fetches a system information block once
 * through the escape interface and caches it for the life of the process. The core family is
 * derived from the block's product family and cached in GenCore, and the D3D, media and video
 * feature queries are all derived from the cached block. Adaptive sync, adapter, display colour
 * and light sensor queries go to their sources on every call. Every getter that reads
 * _systemInformation calls GetSystemInformaiton first, which fills the block on first success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Windows.Storage;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Settings;
using F = IXROREL.CommonLibrary.Model.System;
using MIVOVEX.ML.BackgroundSysTray.HotKey;
using IXROREL.CommonLibrary.Model.Display;
using Windows.Devices.Sensors;
using IXROREL.CommonLibrary.Model.HotKey;
using MIVOVEX.ML.BackgroundSysTray.Display;

namespace MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler
{
    public static  class PlatformCapability
    {
        /// <summary>
        /// Undefined means the family has not been worked out yet. The public setter can override
        /// it, and any non-Undefined value is then returned without a query.
        /// </summary>
        private static F.CoreFamily _genCore = F.CoreFamily.Undefined;  // Current generation that is cached.
        /// <summary>
        /// Filled by reference through EscapeCall.GetSystemInformation.
        /// </summary>
        private static MIVOVEXSystemInformation _systemInformation;
        /// <summary>
        /// Set only after STATUS_SUCCESS, so a failed fetch is retried on the next call.
        /// </summary>
        private static bool _bSysInformationCached = false;  // Only get the current platform information once
        public static F.CoreFamily GenCore
        {
            get { return _genCore; }
            set { _genCore = value; }
        }


        /// <summary>
        /// Returns an empty string if reading the block throws.
        /// </summary>
        public static string GetGOPVersion()
        {
            try
            {
                GetSystemInformaiton();
                return _systemInformation.GOPVersion;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetGOPVersion: " + e.Message + e.InnerException, LogLevel.Error);
            }

            return string.Empty;
        }
        /// <summary>
        /// Converts the byte count to whole mebibytes by two integer divisions, e.g. 2147483648
        /// becomes 2048. Returns 1024 if an exception is thrown.
        /// </summary>
        public static uint GetGfxMaxMemorySize()
        {
            try
            {
                GetSystemInformaiton();
                return _systemInformation.DVMTMemSize.ulMaxVidMemSize / 1024 / 1024;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetGfxMaxMemorySize:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return 1024;
        }
        
        
        /// <summary>
        /// Classifies the product family and, once the information block has been fetched, caches
        /// the result in GenCore; later calls return the cache.
        /// </summary>
        public static F.CoreFamily GetCoreFamily()
        {
            if (GenCore != F.CoreFamily.Undefined)
            {
                return GenCore; // Current genration is already identified
            }

            GetSystemInformaiton();
            GenCore = F.CoreFamily.Undefined;

            // Named product families map into three groups. Any other value falls through to
            // numeric thresholds on the enum.
            switch(_systemInformation.MivovexPlatformInfo.ProductFamily)
            {
                case GFX_PRODUCT_FAMILY.IGFX_SKYLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_KABYLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_COFFEELAKE:
                case GFX_PRODUCT_FAMILY.IGFX_WILLOWVIEW:
                case GFX_PRODUCT_FAMILY.IGFX_BROXTON:
                case GFX_PRODUCT_FAMILY.IGFX_GEMINILAKE:
                case GFX_PRODUCT_FAMILY.IGFX_GLENVIEW:
                case GFX_PRODUCT_FAMILY.IGFX_GOLDWATERLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_CANNONLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_CNX_G:
                    GenCore = F.CoreFamily.GEN9LP; // Low power platforms
                    break;

                case GFX_PRODUCT_FAMILY.IGFX_ICELAKE:
                case GFX_PRODUCT_FAMILY.IGFX_ICELAKE_LP:
                case GFX_PRODUCT_FAMILY.IGFX_LAKEFIELD:
                case GFX_PRODUCT_FAMILY.IGFX_JASPERLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_LAKEFIELD_R:
                case GFX_PRODUCT_FAMILY.IGFX_ROCKETLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_ALDERLAKE_S:
                case GFX_PRODUCT_FAMILY.IGFX_ALDERLAKE_UH:
                    GenCore = F.CoreFamily.GEN11; // Gen11 and Gen11LP, High end platforms
                    break;

                case GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_LP:
                case GFX_PRODUCT_FAMILY.IGFX_DG1:
                case GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_HP:
                case GFX_PRODUCT_FAMILY.IGFX_DG2:
                case GFX_PRODUCT_FAMILY.IGFX_PVC:
                    GenCore = F.CoreFamily.Gen12; // Gen12 and Gen12LP, High end platforms
                    break;

                // Traced thresholds: below IGFX_ICELAKE gives GEN9LP, below IGFX_DG1 gives GEN11,
                // and the rest Gen12. Every path sets a non-Undefined family, so the result is
                // cached once the block has been fetched.
                default:
                    // If none of the predefined then select based on  value
                    if ((int)_systemInformation.MivovexPlatformInfo.ProductFamily < (int)GFX_PRODUCT_FAMILY.IGFX_ICELAKE)
                    {
                        GenCore = F.CoreFamily.GEN9LP;
                    }
                    else if ((int)_systemInformation.MivovexPlatformInfo.ProductFamily < (int)GFX_PRODUCT_FAMILY.IGFX_DG1)
                    {
                        GenCore = F.CoreFamily.GEN11;
                    }
                    else
                    {
                        GenCore = F.CoreFamily.Gen12;
                    }
                    break;
            }

            F.CoreFamily family = GenCore;
            if (!_bSysInformationCached)
            {
                GenCore = F.CoreFamily.Undefined; // Classify again once the block is fetched
            }
            return family;
        }

        /// <summary>
        /// The table is rebuilt on every call and looked up by core family. A family missing from
        /// it throws KeyNotFoundException, which is logged, and a default-constructed D3DFeatures
        /// is returned.
        /// </summary>
        public static F.D3DFeatures GetD3DFeatures()
        {
            Dictionary<F.CoreFamily, F.D3DFeatures> _d3dFeaturesFlags = new Dictionary<F.CoreFamily, F.D3DFeatures>()
            {

                {F.CoreFamily.Undefined,new F.D3DFeatures() {AdaptiveTessellation = false, TextureFiltering = false}},
                {F.CoreFamily.GEN9LP, new F.D3DFeatures() {AdaptiveTessellation = false, TextureFiltering = false}},
                {F.CoreFamily.GEN9HP, new F.D3DFeatures() {AdaptiveTessellation = true, TextureFiltering = true}},
                {F.CoreFamily.GEN11, new F.D3DFeatures() {AdaptiveTessellation = true, TextureFiltering = true}},
                {F.CoreFamily.Gen12, new F.D3DFeatures() {AdaptiveTessellation = true, TextureFiltering = true}},
            };
            F.D3DFeatures d3DFeatures = new F.D3DFeatures();

            try
            {
                F.CoreFamily genCore = GetCoreFamily();
                d3DFeatures = _d3dFeaturesFlags[genCore];

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetD3DFeatures: Exception - " + e.Message + e.InnerException, LogLevel.Error);
            }

            return d3DFeatures;
        }

        /// <summary>
        /// AdaptiveSync stays false if getting the escape interface or the query throws.
        /// </summary>
        public static F.DisplayGraphicsFeatures GetGraphicsCapability()
        {
            F.DisplayGraphicsFeatures retval = new F.DisplayGraphicsFeatures();
            try
            {
                retval.AdaptiveSync = false;

                EscapeCall escapeCall = EscapeCall.GetEscapeInterface();

                retval.AdaptiveSync = escapeCall.AdaptiveSyncDisplayPresent(-1);
 
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetGraphicsCapability: Exception - " + e.Message + e.InnerException, LogLevel.Error);
            }

            return retval;
        }
        /// <summary>
        /// Tests each capability bit against the cached FeatureList. Unlike the other getters, this
        /// one has no try/catch.
        /// </summary>
        public static F.MediaFeatures GetMediaCapability()
        {
            F.MediaFeatures mCaps = new F.MediaFeatures();
            GetSystemInformaiton();
            UInt64 featureList = _systemInformation.FeatureList;
            mCaps.CVT = ((featureList & VideoSettings.cSupportedFeatures_HVS) != 0);
            mCaps.FaceModeDetection = ((featureList & VideoSettings.cSupportedFeatures_FMD) != 0);
            mCaps.Denoise = ((featureList & VideoSettings.cSupportedFeatures_NRFMD) != 0);
            mCaps.StandardColorCorrection = ((featureList & VideoSettings.cSupportedFeatures_ProcAmp) != 0);
            mCaps.Sharpness = ((featureList & VideoSettings.cSupportedFeatures_Sharpness) != 0);
            mCaps.SkinToneEnhancement = ((featureList & VideoSettings.cSupportedFeatures_STE) != 0);
            mCaps.AutoContrastEnhancement = ((featureList & VideoSettings.cSupportedFeatures_ACE) != 0);
            mCaps.ImageStabilization = ((featureList & VideoSettings.cSupportedFeatures_IS) != 0);
            mCaps.GamutCompression = ((featureList & VideoSettings.cSupportedFeatures_GCom) != 0);
            mCaps.GamutExpansion = ((featureList & VideoSettings.cSupportedFeatures_GExp) != 0);
            return mCaps;
        }

        /// <summary>
        /// Returns the raw mask. VideoFeatures treats 0 as unknown and substitutes its own default.
        /// </summary>
        public static uint GetSupportedVideoFeatures()
        {
            GetSystemInformaiton();
            return _systemInformation.FeatureList;
        }

        /// <summary>
        /// Returns true at the first adapter whose intelAdapter flag is set, and false for an empty
        /// list.
        /// </summary>
        public static bool IsIntelAdapterPresent()
        {
            foreach (DisplayAdapter adapter in DisplayManager.DisplayAdaptersList)
            {
                if (adapter.intelAdapter)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An index of -1 marks an unknown display ID. Unknown IDs and adapters without the
        /// intelAdapter flag both yield default-constructed features.
        /// </summary>
        public static DisplayColorFeatures GetDisplayColorCapability(string displayID)
        {
            DisplayColorFeatures dCaps = new DisplayColorFeatures();
                       
            int Display_Index = DisplayManager.IsDisplayIDValid(displayID);
            if (Display_Index != -1)
            {
                if (DisplayManager.IsIntelAdapter(Display_Index))
                {
                    dCaps = DisplayColor.GetDisplayColorFeatures(Display_Index, false).ColorFeatures;
                }
            }

            return dCaps;
        }

        /// <summary>
        /// LightSensor.GetDefault returns null when the Windows Runtime finds no ambient light
        /// sensor.
        /// </summary>
        public static bool ALSSensorAvailable()
        {
            bool bALS = false;
            LightSensor lightSensor = LightSensor.GetDefault();
            if (lightSensor != null)
            {
                bALS = true;
            }
            return bALS;
        }

        #region Private members

        /// <summary>
        /// Get MIVOVEX Platform information for the current display. 
        /// Every time the platform informaiton is subject to be change base
        /// on the arguments please remove the check on _bSysInformationCached
        /// </summary>
        private static void GetSystemInformaiton()
        {
            // Skips the escape call once a successful result is cached.
            if (_bSysInformationCached)
            {
                return;
            }

            try
            {
                EscapeCall escapeCall = EscapeCall.GetEscapeInterface();
                NativeMethods.NTStatus status = escapeCall.GetSystemInformation(ref _systemInformation);
                if (status == NativeMethods.NTStatus.STATUS_SUCCESS)
                {
                    // Only success marks the cache, so failures are logged and retried on the next
                    // call.
                    _bSysInformationCached = true;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetSystemInformaiton: failed.", LogLevel.Error);
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetSystemInformaiton:", LogLevel.Error);
            }
        }

        #endregion
    }
}
