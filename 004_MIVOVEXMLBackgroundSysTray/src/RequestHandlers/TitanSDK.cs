/*
 * Starts and stops screen capture or streaming through a native library that is loaded at runtime.
 * LoadTitan loads the library from the request's path, looks up StartStreaming, fills a packed
 * parameter struct and calls it. UnLoadTitan calls StopStreaming and then frees the module. Every
 * method shares one static module handle, so only one library instance is live at a time, and
 * GetTitanStatus only works while that handle is set. Starting successfully saves
 * "EnableScreenRecording" as true, and unloading a loaded module saves it as false, so the state
 * survives app restarts.
 */
using MIVOVEX.DataAccessLibrary.Model;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Util;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    public static class TitanSDK
    {
        /// <summary>
        /// Handle returned by LoadLibrary; IntPtr.Zero means nothing is loaded. LoadTitan sets it,
        /// and Exit (on failure) and UnLoadTitan clear it.
        /// </summary>
        private static IntPtr _hModule = IntPtr.Zero;

        /// <summary>
        /// Runs synchronously even though it is async. StartDVR loads the library, and any other
        /// command unloads it. A null payload returns a default payload and does nothing.
        /// </summary>
        public static async Task<TitanSDKPayload> InvokeAsync(TitanSDKRequestPayload payload)
        {
            TitanSDKPayload sdkPayload = new TitanSDKPayload();

            if (payload == null)
            {
                return sdkPayload;
            }
            if (payload.Command == CaptureSDKCommand.StartDVR)
            {
                sdkPayload = LoadTitan(payload);
            }
            else
            {
                sdkPayload = UnLoadTitan();
            }
            return sdkPayload;
        }

        /// <summary>
        /// Reports false when no module is loaded. Otherwise it looks up GetCaptureStatus on every
        /// call and returns what the native function reports.
        /// </summary>
        public static async Task<TitanSDKPayload> GetTitanStatus()
        {
            TitanSDKPayload status = new TitanSDKPayload();
            status.Status = false;
            IntPtr pFunction = System.IntPtr.Zero;
            if (_hModule != IntPtr.Zero)
            {
                pFunction = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.GetProcAddress(_hModule, "GetCaptureStatus");
                GetCaptureStatus captureStatus = (GetCaptureStatus)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(GetCaptureStatus));
                status.Status = captureStatus();
            }
            return status;
        }


        /// <summary>
        /// Values count up from 0 in declaration order, so ErrorLoadLibrary is 1,
        /// ErrorNotInitialized is 3 and ErrorUnknown is 11. They are compared directly with the
        /// ints that the native functions return.
        /// </summary>
        private enum TitanReturnStatus
        {
            ErrorSuccess = 0,
            ErrorLoadLibrary,
            ErrorExportFunction,
            ErrorNotInitialized,
            ErrorInvalidParams,
            ErrorUndefinedBehavior,
            ErrorGameNotFound,
            ErrorUnableToHookGame,
            ErrorInvalidVideoParam,
            ErrorUnsupportedParams,
            ErrorAudioDeviceNotFound,
            ErrorUnknown
        }
        /// <summary>
        /// Compared with payload.CaptureType as a uint; only Desktop (1) turns on the output-file
        /// renaming in LoadTitan.
        /// </summary>
        private enum CaptureType
        {
            RenderTarget = 0,
            Desktop = 1
        }

        /// <summary>
        /// Any module already loaded is unloaded first, which also saves the preference as false.
        /// That happens before the null check, so a null payload still tears down an earlier
        /// session.
        /// </summary>
        public static TitanSDKPayload LoadTitan(TitanSDKRequestPayload payload = null)
        {
            TitanSDKPayload sdkPayload = new TitanSDKPayload();
            int retValue = (int)TitanReturnStatus.ErrorSuccess;
            IntPtr pFunction = System.IntPtr.Zero;
            if (_hModule != System.IntPtr.Zero)
            {
                UnLoadTitan();
            }

            if (payload == null)
            {
                return sdkPayload;
            }
            // If loading or the export lookup fails, Exit frees the handle and fills ErrorCode and
            // ErrorDescription, for example code 1 for a failed load.
            _hModule = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.LoadLibrary(payload.DllPath);
            if (IntPtr.Zero == _hModule)
            {
                retValue = (int)TitanReturnStatus.ErrorLoadLibrary;
                return Exit(retValue, sdkPayload);
            }
            pFunction = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.GetProcAddress(_hModule, "StartStreaming");
            if (System.IntPtr.Zero == pFunction)
            {
                retValue = (int)TitanReturnStatus.ErrorExportFunction;
                return Exit(retValue, sdkPayload);
            }
            try
            {
                StartStreamingFunctionType startStreaming = (StartStreamingFunctionType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(StartStreamingFunctionType));
                SharedStartStreamingParams sharedParams = new SharedStartStreamingParams();
                
                if (payload.CaptureType == (uint)CaptureType.Desktop)
                {
                    // For desktop capture, an existing output file is never overwritten: the first
                    // free name with "(n)" added is chosen. For example, if clip.mp4 exists, it
                    // tries clip(1).mp4, then clip(2).mp4, and so on. DirectoryInfo is used on a
                    // file path only to get Name, Parent and Extension.
                    if(File.Exists(payload.LocalFilePath))
                    {
                        DirectoryInfo fileInfo = new DirectoryInfo(payload.LocalFilePath);
                        string fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                        int loop = 1;
                        while (true)
                        {
                            string newFilePath = Path.Combine(fileInfo.Parent.FullName, fileName + "(" + loop++ + ")" + fileInfo.Extension);
                            if (!File.Exists(newFilePath))
                            {
                                payload.LocalFilePath = newFilePath;
                                break;
                            }
                        }
                    }
                }
                sharedParams.EnableMouse = payload.EnableMouse;
                sharedParams.OutHeight = payload.OutHeight;
                sharedParams.OutWidth = payload.OutWidth;

                sharedParams.DisplayId = payload.DisplayId;

                // A StreamingType of 1 sends output to the URL. Any other value writes to the
                // local file, whose path also goes to the native side in StrStreamingURL.
                if (payload.StreamingType == (uint)1)
                {
                    sharedParams.StrStreamingURL = payload.StreamingURL;
                }
                else
                {
                    sharedParams.StrStreamingURL = payload.LocalFilePath;
                }

                // FPS is capped at 60, and any height above 1080 forces 30 no matter what was
                // requested. For example, 120 fps at 1440 lines becomes 30.
                sharedParams.FPS = payload.FPS;
                if (payload.FPS > 60)
                    sharedParams.FPS = 60;

                if (payload.OutHeight > 1080)
                    sharedParams.FPS = 30;

                if (payload.Bitrate != 0)
                {
                    sharedParams.Bitrate = payload.Bitrate;
                }
                else
                {
                    // The default bitrate is looked up from the requested width, height and
                    // payload.FPS, not from the adjusted sharedParams.FPS.
                    sharedParams.Bitrate = CaptureBitrate.GetBitrateValues(payload.OutWidth, payload.OutHeight, payload.FPS).defaultBitrate;
                }
                sharedParams.CaptureType = payload.CaptureType;
                sharedParams.EnableAudio = payload.EnableAudio;
                // Only when EnableAudio is exactly 1: the device name is left empty and the audio
                // bitrate is converted from kbps to bps, for example 192 becomes 192000, with
                // 128000 as the default. Otherwise the audio fields stay 0 or null.
                if (sharedParams.EnableAudio == 1)
                {
                    sharedParams.StrAudioDeviceName = string.Empty;
                    sharedParams.AudioBitrate = payload.AudioBitrate != 0 ? payload.AudioBitrate * 1000 : 128000;
                }
                sharedParams.PresetId = 0;

                // The struct is passed by reference and marshalled with the packed layout declared
                // below.
                retValue = startStreaming(ref sharedParams);
                
                // On success, the saved preference is written by blocking on the async save. On
                // native failure, ErrorCode is fixed at 5 instead of the returned value, and Exit
                // is not called, so _hModule stays set.
                if (retValue == (int)TitanReturnStatus.ErrorSuccess)
                {
                    // Update the Database for preservation of status over app restarts
                    bool bEnabled = true;
                    PreferencesTable prefTable = new PreferencesTable { Name = "EnableScreenRecording", Value = bEnabled.ToString(CultureInfo.InvariantCulture) };
                    SystrayAppContext.Database.SavePreferencesAsync(prefTable).GetAwaiter().GetResult();
                    sdkPayload.Status = true;
                    sdkPayload.ErrorDescription = "Success";
                }
                else
                {
                    sdkPayload.Status = false;
                    sdkPayload.ErrorCode = 5;
                }
            }
            catch (ArgumentException)
            {
                retValue = (int)TitanReturnStatus.ErrorUndefinedBehavior;
            }
            // Reached after success, after a native failure, or after an ArgumentException from
            // the delegate conversion. In the last case the payload keeps its default values.
            return sdkPayload;
        }
        /// <summary>
        /// A null payload gives a new failed payload without touching the module. Any non-success
        /// code frees the module and fills Status, ErrorDescription and ErrorCode. A success code
        /// returns the payload unchanged.
        /// </summary>
        public static TitanSDKPayload Exit(int retValue, TitanSDKPayload sdkPayload)
        {
            if (sdkPayload == null)
            {
                sdkPayload = new TitanSDKPayload();
                sdkPayload.Status = false;
                return sdkPayload;
            }

            if (retValue != (int)TitanReturnStatus.ErrorSuccess)
            {
                if (_hModule != IntPtr.Zero)
                {
                    PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.FreeLibrary(_hModule);
                    _hModule = IntPtr.Zero;
                }
            }
            if (retValue != (int)TitanReturnStatus.ErrorSuccess)
            {
                sdkPayload.Status = false;
                string strTitanException = string.Empty;
                InterpretateErrorCode(ref strTitanException, retValue);
                sdkPayload.ErrorDescription = strTitanException;
                sdkPayload.ErrorCode = retValue;
               
            }
            return sdkPayload;
        }

        /// <summary>
        /// The payload argument is not used. When a module is loaded, the module is freed, the
        /// handle is cleared and false is saved, even if StopStreaming is missing or fails. When no
        /// module is loaded, the result is ErrorNotInitialized (3).
        /// </summary>
        public static TitanSDKPayload UnLoadTitan(TitanSDKRequestPayload payload = null)
        {
            TitanSDKPayload sdkPayload = new TitanSDKPayload();
            int retValue = (int)TitanReturnStatus.ErrorUndefinedBehavior;
            IntPtr pFunction = System.IntPtr.Zero;
            if (_hModule != IntPtr.Zero)
            {
                pFunction = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.GetProcAddress(_hModule, "StopStreaming");
                if (pFunction != System.IntPtr.Zero)
                {
                    try
                    {
                        StopStreamingFunctionType stopStreaming = (StopStreamingFunctionType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(StopStreamingFunctionType));
                        retValue = stopStreaming();
                    }
                    catch (ArgumentException)
                    {
                        retValue = (int)TitanReturnStatus.ErrorUndefinedBehavior;
                    }
                }
                else
                {
                    retValue = (int)TitanReturnStatus.ErrorExportFunction;
                }
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.FreeLibrary(_hModule);
                _hModule = IntPtr.Zero;
                pFunction = System.IntPtr.Zero;
                // Update the Database for preservation of status over app restarts
                bool bDisabled = false;
                PreferencesTable prefTable = new PreferencesTable { Name = "EnableScreenRecording", Value = bDisabled.ToString(CultureInfo.InvariantCulture) };
                SystrayAppContext.Database.SavePreferencesAsync(prefTable).GetAwaiter().GetResult();
            }
            else
            {
                retValue = (int)TitanReturnStatus.ErrorNotInitialized;
            }

            if (retValue == (int)TitanReturnStatus.ErrorSuccess)
            {
                sdkPayload.Status = true;
                sdkPayload.ErrorDescription = "Success";
            }
            else
            {
                sdkPayload.Status = false;
                // On failure, the description is the numeric code as text, for example "2" for a
                // missing export, not the message from InterpretateErrorCode.
                sdkPayload.ErrorDescription = retValue.ToString(CultureInfo.InvariantCulture);
            }

            return sdkPayload;
        }

        /// <summary>
        /// Sequential layout with Pack=1 must match the native struct byte for byte. Changing the
        /// field order or a field type, such as the UInt16 PresetId, would misplace every field
        /// after it. Strings are marshalled as wide-character pointers. PID and StrProcessName are
        /// never set here, so they pass 0 and null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct SharedStartStreamingParams
        {
            public UInt32 PID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string StrProcessName;
            public UInt32 FPS;
            public UInt32 Bitrate;
            public UInt16 PresetId;
            public UInt32 OutWidth;
            public UInt32 OutHeight;
            public UInt32 EnableMouse;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string StrStreamingURL;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string StrAudioDeviceName;
            public UInt32 CaptureType;
            public UInt32 DisplayId;
            public UInt32 EnableAudio;
            public UInt32 AudioBitrate;
        }

        /// <summary>
        /// These signatures must match the native exports. The bool return of GetCaptureStatus uses
        /// the default marshalling as a 4-byte Win32 BOOL.
        /// </summary>
        private delegate int StartStreamingFunctionType(ref SharedStartStreamingParams customParams);
        private delegate int StopStreamingFunctionType();
        private delegate bool GetCaptureStatus();

        /// <summary>
        /// Only codes listed here change outStr. ErrorSuccess, ErrorUnknown and any code outside
        /// the enum leave it unchanged, so Exit would store an empty description.
        /// </summary>
        public static void InterpretateErrorCode(ref string outStr, int errorCode)
        {
            switch (errorCode)
            {
                case (int)TitanReturnStatus.ErrorExportFunction:
                    outStr = "Export of TitanSDK function failed";
                    break;
                case (int)TitanReturnStatus.ErrorLoadLibrary:
                    outStr = "Loading of modules related to TitanSDK failed";
                    break;
                case (int)TitanReturnStatus.ErrorNotInitialized:
                    outStr = "Used modules are not properly initialized";
                    break;
                case (int)TitanReturnStatus.ErrorUndefinedBehavior:
                    outStr = "Unexpected error";
                    break;
                case (int)TitanReturnStatus.ErrorInvalidParams:
                    outStr = "Specified initialization params are invalid";
                    break;
                case (int)TitanReturnStatus.ErrorGameNotFound:
                    outStr = "Game to stream is not found";
                    break;
                case (int)TitanReturnStatus.ErrorUnableToHookGame:
                    outStr = "Unable to capture game";
                    break;
                case (int)TitanReturnStatus.ErrorInvalidVideoParam:
                    outStr = "Provided video params are invalid";
                    break;
                case (int)TitanReturnStatus.ErrorUnsupportedParams:
                    outStr = "Unsupported features are requested";
                    break;
                case (int)TitanReturnStatus.ErrorAudioDeviceNotFound:
                    outStr = "Not able to enumerate a proper audio device";
                    break;
            }
        }

        /// <summary>
        /// True only while a module handle is held. It does not query the native side about whether
        /// capture is running; GetTitanStatus does that.
        /// </summary>
        public static bool IsLoaded()
        {
            return _hModule != IntPtr.Zero;
        }
    }
}
