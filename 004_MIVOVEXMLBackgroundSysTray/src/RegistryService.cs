/*
 * Finds a display driver's registry key through SetupAPI device enumeration, reads driver values
 * from it, and wraps managed registry access for the user and machine hives. The handle finders
 * enumerate present devices of one class, open each device's driver key, and keep the first key
 * that holds a marker value. The caller then queries that native handle and must release it with
 * RegCloseKey. GetHKRHandleForExtensionINF first asks KeyUnderPrimaryAdapter which class to
 * search, then walks from the matching device to its parent's hardware key, falling back to a
 * plain machine-hive subkey. Managed reads, writes and deletes build a subkey under one of two
 * fixed roots with GetSubKeyValue and open it in the 64-bit view; a failed machine-hive write is
 * retried through a driver escape call. Almost every method logs and swallows exceptions, so a
 * failure shows up only as null, zero, false, an empty string or IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.IO;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.System;
using Microsoft.Win32;

namespace MIVOVEX.ML.BackgroundSysTray
{

    /// <summary>
    /// Stateless static helpers; the property keys are non-readonly because they are passed by ref
    /// to SetupDiGetDevicePropertyW, and C# does not allow a readonly static field to be passed by
    /// ref outside the static constructor.
    /// </summary>
    public static class RegistryService
    {
        /// <summary>
        /// Mask for read-only opens; every handle finder starts from this value and switches to
        /// KEY_READWRITE_ACCESS only when its bWrite argument is true.
        /// </summary>
        private const uint KEY_QUERY_ACCESS = 0x20019;
        private const uint KEY_READWRITE_ACCESS = 0x2001F;

        /// <summary>
        /// Property key whose value, read into an unmanaged buffer, is the device instance ID
        /// string; that buffer is then passed to SetupDiOpenDeviceInfo to reopen the same device in
        /// a new info list.
        /// </summary>
        private static DEVPROPKEY DEVPKEY_Device_InstanceId = new DEVPROPKEY()
        {
            fmtid = new Guid(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57),
            pid = 0x00000100
        };

        /// <summary>
        /// Property key read on the reopened device; its value is the parent device's instance ID,
        /// which is opened next so that the parent's hardware key can be returned.
        /// </summary>
        private static DEVPROPKEY DEVPKEY_Device_Parent = new DEVPROPKEY()
        {
            fmtid = new Guid(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7), //{4340a6c5-93fa-4706-972c-7b648008a5a7}
            pid = 0x00000008
        };

        /// <summary>
        /// Returns true when the first present display-class device (index 0 only) has a driver key
        /// that holds a DriverStorePathForMDF value. GetHKRHandleForExtensionINF uses this answer
        /// to pick which device class to enumerate.
        /// </summary>
        public static bool KeyUnderPrimaryAdapter()
        {
            bool retValue = false;
            IntPtr hDevInfo = IntPtr.Zero;
            IntPtr hKeyDeviceDisplay = IntPtr.Zero;
            try
            {
                // Initialize device info structure
                hDevInfo = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.classGUIDDisplay, 0, IntPtr.Zero
                                                                , NativeMethods.DIGCF_PRESENT);
                // SetupDiGetClassDevs reports failure with the INVALID_HANDLE_VALUE sentinel
                // rather than zero, so the comparison is against that sentinel.
                if (hDevInfo.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                {
                    // Enumerated device info
                    SP_DEVINFO_DATA diData = new SP_DEVINFO_DATA();
                    // SetupAPI checks cbSize against the structure size it expects, so the size
                    // must be set before any enumeration call or that call fails.
                    diData.cbSize = Marshal.SizeOf(diData);

                    // Only device index 0 is examined here, whereas GetHKRHandle loops over every
                    // present display device.
                    if (NativeMethods.SetupDiEnumDeviceInfo(hDevInfo, 0, ref diData))
                    {
                        hKeyDeviceDisplay = NativeMethods.SetupDiOpenDevRegKey(hDevInfo, ref diData
                                                                            , NativeMethods.DICS_FLAG_GLOBAL
                                                                            , 0, NativeMethods.DIREG_DRV
                                                                            , KEY_QUERY_ACCESS);
                        if (hKeyDeviceDisplay != IntPtr.Zero)
                        {
                            int refonlyInt = 0;
                            // nSize goes in as the buffer capacity and comes back as the amount
                            // actually read. The value's text is never used; only whether the
                            // query succeeds matters.
                            int nSize = 2048;
                            StringBuilder DriverStorePath = new StringBuilder(2048);
                            NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hKeyDeviceDisplay
                                                                                                            , "DriverStorePathForMDF"
                                                                                                            , 0, ref refonlyInt
                                                                                                            , DriverStorePath
                                                                                                            , ref nSize);
                            // DriverStorePath cannot be null here, so the query's return code
                            // alone decides the result; a missing value gives a non-success code
                            // and leaves retValue false.
                            if (winError == NativeMethods.WinError.ERROR_SUCCESS && DriverStorePath != null)
                            {
                                retValue = true;
                            }

                            NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                        }
                    }
                    // On the normal path the info list is destroyed here, inside the try, after
                    // the key has been closed.
                    NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
                }
            }
            catch (Exception ex)
            {
                // The catch repeats the cleanup for handles still open when an exception
                // interrupted the try, then the method reports false.
                if (hKeyDeviceDisplay != IntPtr.Zero)
                {
                    NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                }
                if (hDevInfo != IntPtr.Zero)
                {
                    NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
                }
                hDevInfo = IntPtr.Zero;
                hKeyDeviceDisplay = IntPtr.Zero;

                // Only the message and the inner exception are logged, and the caller gets false,
                // so an error cannot be told apart from a missing value.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("KeyUnderPrimaryAdapter. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            return retValue;
        }
        /// <summary>
        /// Walks every present display-class device and returns an open handle to the first driver
        /// key that holds DriverStorePathForMDF, with write access when bWrite is true. Keys
        /// without the value are closed before the next device is tried. The caller owns a returned
        /// handle and must close it with RegCloseKey, as GetDriverInstallPath does in its finally
        /// block.
        /// </summary>
        public static IntPtr GetHKRHandle(bool bWrite)
        {
            IntPtr retValue = IntPtr.Zero;
            // The class GUID is copied to a local because SetupDiGetClassDevs takes it by ref.
            Guid classGUIDDisplay = NativeMethods.classGUIDDisplay;
            uint hkrFlag = KEY_QUERY_ACCESS;
            if (bWrite)
            {
                hkrFlag = KEY_READWRITE_ACCESS;
            }
            IntPtr pDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDDisplay, 0, IntPtr.Zero
                                                                            , NativeMethods.DIGCF_PRESENT);
            if (pDevInfo.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
            {
                // Enumerated device info
                SP_DEVINFO_DATA diData = new SP_DEVINFO_DATA();
                diData.cbSize = Marshal.SizeOf(diData);

                // SetupDiEnumDeviceInfo returns false once the index passes the last device, which
                // ends the loop; diData is reused for each device.
                for (uint deviceIndex = 0; (NativeMethods.SetupDiEnumDeviceInfo(pDevInfo, deviceIndex, ref diData)); ++deviceIndex)
                {
                    retValue = NativeMethods.SetupDiOpenDevRegKey(pDevInfo, ref diData
                                                                    , NativeMethods.DICS_FLAG_GLOBAL
                                                                    , 0, NativeMethods.DIREG_DRV
                                                                    , hkrFlag);

                    // SetupDiOpenDevRegKey signals a failed open with INVALID_HANDLE_VALUE, so
                    // that is the value tested before the key is queried.
                    if (retValue.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                    {
                        // refonlyInt receives the stored value type; nSize is the capacity in and
                        // the size read out.
                        int refonlyInt = 0;
                        int nSize = 2048;

                        StringBuilder DriverStorePath = new StringBuilder(2048);
                        NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(retValue
                                                                                                        , "DriverStorePathForMDF"
                                                                                                        , 0, ref refonlyInt
                                                                                                        , DriverStorePath
                                                                                                        , ref nSize);
                        if (winError == NativeMethods.WinError.ERROR_SUCCESS && DriverStorePath != null)
                        {
                            // Breaking leaves the matching key open in retValue for the caller.
                            // The info list is still destroyed below, but the registry key is a
                            // separate handle that only the caller closes.
                            break;
                        }
                        // A key without the value is closed and retValue is reset, so a search
                        // whose last candidate is rejected returns IntPtr.Zero rather than a
                        // closed handle.
                        NativeMethods.RegCloseKey(retValue);
                        retValue = IntPtr.Zero;
                    }
                    else
                    {
                        // A device whose driver key cannot be opened is only logged, and the loop
                        // moves on to the next index.
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHKRHandle: Unable to open RegKey."
                                                            , LogLevel.LEVEL_INFO, null);
                    }
                }
                NativeMethods.SetupDiDestroyDeviceInfoList(pDevInfo);
            }

            return retValue;
        }
        /// <summary>
        /// Runs the same search as GetHKRHandle, but over the NativeMethods.classGUIDSWC device
        /// class, and matches on the presence of an Inst value. Driver_CUI_Info reads Version and
        /// InstPath through the handle this method returns. The caller owns that handle;
        /// IntPtr.Zero means no device matched.
        /// </summary>
        public static IntPtr GetCUIHKRHandle(bool bWrite)
        {
            IntPtr retValue = IntPtr.Zero;
            Guid classGUIDSWC = NativeMethods.classGUIDSWC;
            uint hkrFlag = KEY_QUERY_ACCESS;
            if (bWrite)
            {
                hkrFlag = KEY_READWRITE_ACCESS;
            }

            // DIGCF_PRESENT limits the list to devices currently present in that class.
            IntPtr pDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDSWC, 0, IntPtr.Zero
                                                                            , NativeMethods.DIGCF_PRESENT);
            if (pDevInfo.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
            {
                // Enumerated device info
                SP_DEVINFO_DATA diData = new SP_DEVINFO_DATA();
                diData.cbSize = Marshal.SizeOf(diData);

                for (uint deviceIndex = 0; (NativeMethods.SetupDiEnumDeviceInfo(pDevInfo, deviceIndex, ref diData)); ++deviceIndex)
                {
                    retValue = NativeMethods.SetupDiOpenDevRegKey(pDevInfo, ref diData
                                                                    , NativeMethods.DICS_FLAG_GLOBAL
                                                                    , 0, NativeMethods.DIREG_DRV
                                                                    , hkrFlag);

                    if (retValue.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                    {
                        int refonlyInt = 0;
                        int nSize = 2048;

                        StringBuilder Inst = new StringBuilder(2048);
                        NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(retValue
                                                                                                        , "Inst"
                                                                                                        , 0, ref refonlyInt
                                                                                                        , Inst
                                                                                                        , ref nSize);
                        // Only the success of the Inst query matters; the text it returns is not
                        // read.
                        if (winError == NativeMethods.WinError.ERROR_SUCCESS && Inst != null)
                        {
                            break;
                        }
                        NativeMethods.RegCloseKey(retValue);
                        retValue = IntPtr.Zero;
                    }
                    else
                    {
                        // As in GetHKRHandle, a device whose key cannot be opened is logged and
                        // skipped.
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHKRHandle: Unable to open RegKey."
                                                            , LogLevel.LEVEL_INFO, null);
                    }
                }
                NativeMethods.SetupDiDestroyDeviceInfoList(pDevInfo);
            }

            return retValue;
        }
        /// <summary>
        /// Returns a handle for reading or writing settings. It prefers the hardware key of the
        /// parent of the first device whose driver key holds Inst, and otherwise opens subKey
        /// relative to the local machine hive. If that device path fails and subKey is null or
        /// empty, IntPtr.Zero is returned. Any non-zero result is an open key that the caller must
        /// close.
        /// </summary>
        public static IntPtr GetHKRHandleForExtensionINF(string subKey, bool bWrite)
        {
            Guid classGuid;
            IntPtr hKeyDeviceDisplay = IntPtr.Zero;
            // When the first display device's driver key carries DriverStorePathForMDF, the
            // display class is searched; otherwise the classGUIDSWC class is searched.
            bool keyUnderPrimaryAdapter = KeyUnderPrimaryAdapter();
            if (keyUnderPrimaryAdapter)
            {
                classGuid = NativeMethods.classGUIDDisplay;
            }
            else
            {
                classGuid = NativeMethods.classGUIDSWC;
            }
            uint hkrFlag = KEY_QUERY_ACCESS;
            if (bWrite)
            {
                hkrFlag = KEY_READWRITE_ACCESS;
            }

            try
            {
                // The search list is built only from present devices of the class chosen above.
                IntPtr pDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGuid, 0, IntPtr.Zero
                                                                                , NativeMethods.DIGCF_PRESENT);
                if (pDevInfo.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                {
                    // Enumerated device info
                    SP_DEVINFO_DATA diData = new SP_DEVINFO_DATA();
                    diData.cbSize = Marshal.SizeOf(diData);

                    // The index is advanced by hand at the end of the loop body, so breaking on a
                    // match leaves diData describing the matching device, which the parent lookup
                    // below depends on.
                    uint deviceIndex = 0;
                    bool bRetValue = false;
                    /*
                     * If Extension INF, code path vice-versa. 1st GetHKRHKey with primary adapter class GUID & Inst.
                     * Then get the parent of Inst (which is WUDF/WDF) and re-trigger GetDeviceProperty with the 
                     * new handle value returned by SetupDiOpenDeviceInfo.
                     */
                    while (NativeMethods.SetupDiEnumDeviceInfo(pDevInfo, deviceIndex, ref diData))
                    {
                        hKeyDeviceDisplay = NativeMethods.SetupDiOpenDevRegKey(pDevInfo, ref diData
                                                                                        , NativeMethods.DICS_FLAG_GLOBAL
                                                                                        , 0, NativeMethods.DIREG_DRV
                                                                                        , hkrFlag);

                        if (hKeyDeviceDisplay.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                        {
                            int refonlyInt = 0;
                            int n = 2048;

                            StringBuilder Inst = new StringBuilder(2048);
                            // n is the buffer capacity in and the size read out; only a successful
                            // read of Inst counts as a match.
                            NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hKeyDeviceDisplay
                                                                                                            , "Inst"
                                                                                                            , 0, ref refonlyInt
                                                                                                            , Inst
                                                                                                            , ref n);
                            if (winError == NativeMethods.WinError.ERROR_SUCCESS && Inst != null)
                            {
                                bRetValue = true;
                                break;
                            }
                            NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                            // bRetValue is reset so that only a device whose key holds Inst goes
                            // on to the parent lookup.
                            bRetValue = false;
                        }
                        ++deviceIndex;
                    }

                    // The parent walk runs only when the loop stopped on a device whose driver key
                    // holds Inst.
                    if (hKeyDeviceDisplay != IntPtr.Zero & bRetValue)
                    {
                        // bRetValue is cleared so it ends up true only if the parent's hardware
                        // key is actually opened below.
                        bRetValue = false;
                        NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                        hKeyDeviceDisplay = IntPtr.Zero;
                        uint propertyRegDataType;
                        uint requiredSize2 = 0;
                        // The instance ID is written as UTF-16 text into this 260-byte unmanaged
                        // buffer, so it holds at most 130 characters including the terminator.
                        uint bufferSize = 260;
                        IntPtr outBuffVal = Marshal.AllocHGlobal((int)bufferSize);
                        // Reads the matching device's instance ID from the original list; the raw
                        // buffer is then handed to SetupDiOpenDeviceInfo as the instance ID
                        // string.
                        bool bInstanceIdRead = NativeMethods.SetupDiGetDevicePropertyW(pDevInfo
                                                                , ref diData
                                                                , ref DEVPKEY_Device_InstanceId
                                                                , out propertyRegDataType
                                                                , outBuffVal, bufferSize
                                                                , out requiredSize2
                                                                , 0);
                        // A new info list with no class (Guid.Empty) lets the device and its
                        // parent be opened by instance ID, whatever their class.
                        IntPtr pDevParentInfo = bInstanceIdRead ? NativeMethods.SetupDiCreateDeviceInfoList(Guid.Empty, IntPtr.Zero) : IntPtr.Zero;
                        if (pDevParentInfo != IntPtr.Zero)
                        {
                            SP_DEVINFO_DATA diParentData = new SP_DEVINFO_DATA();
                            diParentData.cbSize = Marshal.SizeOf(diParentData);
                            // Opening by instance ID adds the device to pDevParentInfo and fills
                            // diParentData, which the parent-property query needs.
                            if (NativeMethods.SetupDiOpenDeviceInfo(pDevParentInfo
                                                                    , outBuffVal
                                                                    , IntPtr.Zero
                                                                    , 0
                                                                    , diParentData))
                            {
                                uint propertyParentRegDataType;
                                uint requiredParentSize2 = 0;
                                uint bufferParentSize = 260;
                                IntPtr outBuffParentVal = Marshal.AllocHGlobal((int)bufferParentSize);
                                // The parent's instance ID is read the same way, as UTF-16 into
                                // another 260-byte buffer.
                                if (NativeMethods.SetupDiGetDevicePropertyW(pDevParentInfo
                                                    , ref diParentData
                                                    , ref DEVPKEY_Device_Parent
                                                    , out propertyParentRegDataType
                                                    , outBuffParentVal, bufferParentSize
                                                    , out requiredParentSize2
                                                    , 0))
                                {
                                    SP_DEVINFO_DATA diParent2Data = new SP_DEVINFO_DATA();
                                    diParent2Data.cbSize = Marshal.SizeOf(diParent2Data);
                                    // The parent is opened into the same list, so destroying
                                    // pDevParentInfo below releases both entries.
                                    if (NativeMethods.SetupDiOpenDeviceInfo(pDevParentInfo, outBuffParentVal,
                                                                    IntPtr.Zero, 0, diParent2Data))
                                    {
                                        // DIREG_DEV opens the parent's hardware key instead of the
                                        // driver key (DIREG_DRV) that every other lookup in this
                                        // class opens.
                                        hKeyDeviceDisplay = NativeMethods.SetupDiOpenDevRegKey(pDevParentInfo
                                                                        , ref diParent2Data
                                                                        , NativeMethods.DICS_FLAG_GLOBAL
                                                                        , 0, NativeMethods.DIREG_DEV
                                                                        , hkrFlag);
                                        // This parent key replaces the earlier value of
                                        // hKeyDeviceDisplay and is what the method returns.
                                        if (hKeyDeviceDisplay.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
                                        {
                                            bRetValue = true;
                                        }
                                    }
                                }
                                // Each unmanaged buffer is freed in the scope that allocated it,
                                // after the last call that reads it.
                                Marshal.FreeHGlobal(outBuffParentVal);
                            }
                            NativeMethods.SetupDiDestroyDeviceInfoList(pDevParentInfo);
                        }
                        Marshal.FreeHGlobal(outBuffVal);
                    }

                    // The class list is destroyed only on the path where it was created
                    // successfully.
                    NativeMethods.SetupDiDestroyDeviceInfoList(pDevInfo);

                    // Without a parent key the handle is discarded, so the subKey fallback below
                    // can run.
                    if ((!bRetValue))
                    {
                        hKeyDeviceDisplay = IntPtr.Zero;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHKRHandleForExtensionINF. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }

            // The fallback needs a non-empty subKey and opens it with the same access mask that
            // was used on the device path.
            if (hKeyDeviceDisplay == IntPtr.Zero && !string.IsNullOrEmpty(subKey))
            {
                IntPtr dispKey = IntPtr.Zero;
                // The handle that RegOpenKeyEx wrote to dispKey is returned as it is.
                NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, subKey, 0, hkrFlag, out dispKey);
                return dispKey;
            }

            return hKeyDeviceDisplay;
        }
        /// <summary>
        /// Returns the DWORD named keyType from the key found by GetHKRHandleForExtensionINF, with
        /// the igfxcui MediaKeys subkey of the local machine hive as the fallback location. It
        /// returns 0 when the key or value is missing or the read fails. The handle and the buffer
        /// are released in finally.
        /// </summary>
        public static int GetOEMCustomizationValue(string keyType)
        {
            int retValue = 0;
            IntPtr hRegKey = GetHKRHandleForExtensionINF(@"SOFTWARE\Intel\Display\igfxcui\MediaKeys", false);
            IntPtr bufPtr = IntPtr.Zero;
            // Only the INVALID_HANDLE_VALUE sentinel is excluded here; a zero handle is screened
            // in finally before it is closed.
            if (hRegKey.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
            {
                try
                {
                    // refonlyDword receives the stored value type. dwInBufferSize starts at 4, so
                    // only a value of up to four bytes fits; a larger one makes the query fail
                    // with more-data and leaves retValue at 0.
                    int refonlyDword = 4;
                    int dwInBufferSize = 4;
                    bufPtr = Marshal.AllocHGlobal(dwInBufferSize);
                    NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hRegKey
                                                                                            , keyType
                                                                                            , 0, ref refonlyDword
                                                                                            , bufPtr
                                                                                            , ref dwInBufferSize);
                    if (winError == NativeMethods.WinError.ERROR_SUCCESS && bufPtr != IntPtr.Zero)
                    {
                        try
                        {
                            // The four bytes are read as an Int32 in native byte order, so a
                            // stored DWORD of 1 returns 1.
                            retValue = Marshal.ReadInt32(bufPtr);
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("GetOEMCustomizationValue. Gaming Value :" + retValue.ToString()
                                                            , LogLevel.LEVEL_INFO, null);
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("GetOEMCustomizationValue. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                                , LogLevel.LEVEL_ERROR, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("GetOEMCustomizationValue. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                        , LogLevel.LEVEL_ERROR, null);
                }
                finally
                {
                    if (hRegKey != IntPtr.Zero)
                    {
                        NativeMethods.RegCloseKey(hRegKey);
                    }
                    if (bufPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(bufPtr);
                    }
                    hRegKey = IntPtr.Zero;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Reads a DWORD value from the display driver's key found by GetHKRHandle (the callers pass
        /// RegistryValueKind.DWord); -1 converted to T when the key or value is missing or the read fails.
        /// </summary>
        public static T GetRegDriverInfo<T>(string keyName, RegistryValueKind kind)
        {
            object value = -1;
            IntPtr hRegKey = GetHKRHandle(false);
            if (hRegKey.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE && hRegKey != IntPtr.Zero)
            {
                try
                {
                    int type = 0;
                    int size = 2048;
                    IntPtr buffer = Marshal.AllocHGlobal(size);
                    if (NativeMethods.RegQueryValueEx(hRegKey, keyName, 0, ref type, buffer, ref size) == NativeMethods.WinError.ERROR_SUCCESS)
                    {
                        value = Marshal.ReadInt32(buffer);
                    }
                    Marshal.FreeHGlobal(buffer);
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("GetRegDriverInfo. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.LEVEL_ERROR, null);
                }
                finally
                {
                    NativeMethods.RegCloseKey(hRegKey);
                }
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the DriverStorePathForMDF text from the first matching display driver key,
        /// normalised by Path.GetFullPath. It returns an empty string when no key matches or any
        /// step throws. It takes ownership of the handle from GetHKRHandle and closes it in
        /// finally.
        /// </summary>
        public static string GetDriverInstallPath()
        {
            string driverInstallPath = string.Empty;
            IntPtr hKeyDeviceDisplay = GetHKRHandle(false);
            if (hKeyDeviceDisplay.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE)
            {
                try
                {
                    StringBuilder strBuff = new StringBuilder(260);
                    int strBuffSize = 260;
                    // readType is an in/out argument that receives the stored type, so its
                    // starting value of 1 is overwritten by the query.
                    int readType = 1;
                    NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hKeyDeviceDisplay
                                                                                    , "DriverStorePathForMDF"
                                                                                    , 0, ref readType
                                                                                    , strBuff
                                                                                    , ref strBuffSize);
                    if (winError == NativeMethods.WinError.ERROR_SUCCESS && strBuff != null)
                    {
                        try
                        {
                            // GetFullPath throws on a malformed path; the inner catch logs this
                            // and the result stays empty.
                            driverInstallPath = Path.GetFullPath(strBuff.ToString());
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDriverInstallPath Driver Install Path :" + strBuff?.ToString()
                                                                , LogLevel.LEVEL_INFO, null);
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDriverInstallPath. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                                , LogLevel.LEVEL_ERROR, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDriverInstallPath. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                        , LogLevel.LEVEL_ERROR, null);
                }
                finally
                {
                    // Closing here ends the ownership taken from GetHKRHandle.
                    if (hKeyDeviceDisplay != IntPtr.Zero)
                    {
                        NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                    }
                    hKeyDeviceDisplay = IntPtr.Zero;
                }
            }
            return driverInstallPath;
        }
        /// <summary>
        /// Builds a DriverCUIInfo that describes the driver model and the control-panel edition. A
        /// DCHUVen value under the service key marks the driver as UWD, and only then is the
        /// control-panel device's Version parsed and InstPath checked. Every flag not set here
        /// keeps the value it had when the object was constructed.
        /// </summary>
        public static DriverCUIInfo Driver_CUI_Info()
        {
            DriverCUIInfo driverCUIInfo = new DriverCUIInfo();
            bool bVerInfoCaptured = false;
            // bFullPath true makes the service path be used exactly as given instead of being put
            // under the MIVOVEX or igfxcui root, so cuiRoot has no effect on this read.
            object UWDKeyVal = RegistryService.ReadHKLM(@"SYSTEM\CurrentControlSet\Services\igfx", "DCHUVen", false, true);
            // Only the presence of DCHUVen matters; its content is not inspected.
            if (UWDKeyVal != null)
            {
                driverCUIInfo.IsUWDDriver = true;
            }
            else
            {
                driverCUIInfo.IsUWDDriver = false;
            }

            if (driverCUIInfo.IsUWDDriver)
            {
                // For non-UWD drivers this whole block is skipped, so only IsUWDDriver is set.
                IntPtr hKeyDeviceDisplay = GetCUIHKRHandle(false);
                // GetCUIHKRHandle returns IntPtr.Zero when no device matches, so both sentinels
                // are excluded before any query.
                if (hKeyDeviceDisplay.ToInt64() != NativeMethods.INVALID_HANDLE_VALUE && hKeyDeviceDisplay != IntPtr.Zero)
                {
                    try
                    {
                        StringBuilder strBuff = new StringBuilder(2048);
                        int strBuffSize = 2048;
                        int readType = 1;
                        NativeMethods.WinError winError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hKeyDeviceDisplay
                                                                                        , "Version"
                                                                                        , 0, ref readType
                                                                                        , strBuff
                                                                                        , ref strBuffSize);
                        if (winError == NativeMethods.WinError.ERROR_SUCCESS && strBuff != null)
                        {
                            try
                            {
                                string[] strVersions = strBuff.ToString().Split('.');
                                int largestPart = 0;
                                // A non-numeric first field skips all flag setting, including the
                                // backend check below.
                                if (Int32.TryParse(strVersions[0], out largestPart))
                                {
                                    if (largestPart >= 3)
                                    {
                                        driverCUIInfo.HasNonStoreCUI = false;
                                        bVerInfoCaptured = true;
                                    }
                                    else if (largestPart >= 2)
                                    {
                                        driverCUIInfo.IsDCHDriver = true;
                                    }
                                    else
                                    {
                                        int storeAppOrStoreCUI;
                                        // A version with only one field makes strVersions[1] throw
                                        // IndexOutOfRangeException, which the catch below logs.
                                        if (Int32.TryParse(strVersions[1], out storeAppOrStoreCUI) && storeAppOrStoreCUI > 3)
                                        {
                                            driverCUIInfo.CanLaunchStoreAppForDC = true;
                                        }
                                        else
                                        {
                                            driverCUIInfo.IsDCDriver = true;
                                        }
                                    }
                                    int vpplValue, ilwalValue;
                                    if ((Int32.TryParse(strVersions[2], out vpplValue) && vpplValue != 0)
                                        || (Int32.TryParse(strVersions[3], out ilwalValue) && ilwalValue != 0))
                                    {
                                        driverCUIInfo.IsNewBackendAvailable = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("Driver_CUI_Info. Version. Exception:" + ex.Message + ex.InnerException?.ToString()
                                       , LogLevel.LEVEL_ERROR, null);
                            }
                        }

                        // When the first version field was 3 or more, the device key's InstPath is
                        // not consulted, although the machine-wide InstPath check further down can
                        // still set HasNonStoreCUI.
                        if (!bVerInfoCaptured)
                        {
                            StringBuilder strPathBuff = new StringBuilder(2048);
                            int strPathBuffSize = 2048;
                            // A successful, non-empty InstPath read on the device key is taken as
                            // proof that a non-store control panel is present.
                            NativeMethods.WinError winPathError = (NativeMethods.WinError)NativeMethods.RegQueryValueEx(hKeyDeviceDisplay
                                                                                                    , "InstPath"
                                                                                                    , 0, ref readType
                                                                                                    , strPathBuff
                                                                                                    , ref strPathBuffSize);
                            if (winPathError == NativeMethods.WinError.ERROR_SUCCESS
                                && strPathBuff != null && strPathBuff.Length > 0)
                            {
                                try
                                {
                                    driverCUIInfo.HasNonStoreCUI = true; // Already established CUI is present, just needs to know what kind it is.
                                }
                                catch (Exception ex)
                                {
                                    LoggingServices.Instance.WriteLine<SystrayAppContext>("Driver_CUI_Info. Instpath. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                                   , LogLevel.LEVEL_ERROR, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("Driver_CUI_Info. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                           , LogLevel.LEVEL_ERROR, null);
                    }
                    finally
                    {
                        if (hKeyDeviceDisplay != IntPtr.Zero)
                        {
                            NativeMethods.RegCloseKey(hKeyDeviceDisplay);
                        }
                        hKeyDeviceDisplay = IntPtr.Zero;
                    }
                }

                // If the device key did not establish a non-store panel, an InstPath value
                // directly under the machine igfxcui root also counts, since an empty subFolder
                // resolves to the root itself.
                if (!driverCUIInfo.HasNonStoreCUI)
                {
                    object InstPath = RegistryService.ReadHKLM(string.Empty, "InstPath", true, bFullPath: false);
                    if (InstPath != null)
                    {
                        driverCUIInfo.HasNonStoreCUI = true;
                    }
                }
            }

            return driverCUIInfo;
        }
        /// <summary>
        /// Stores 1 or 0 as a DWORD named EnableAutoEnhanceDuringPlayback under the current user's
        /// video settings key.
        /// </summary>
        public static void EnableAutoEnhancePlayback(bool bEnable)
        {
            RegistryKey regKey = null;
            try
            {
                string subFolderPath = @"Software\Microsoft\Windows\CurrentVersion\VideoSettings";
                string keyName = "EnableAutoEnhanceDuringPlayback";
                int enable = bEnable ? 1 : 0;
                // Opening for write goes through CreateSubKey, so the video settings key is
                // created if it does not exist yet.
                regKey = OpenBaseRegistryKey(RegistryHive.CurrentUser, subFolderPath, true);
                if (regKey != null)
                {
                    regKey.SetValue(keyName, enable, RegistryValueKind.DWord);
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("EnableAutoEnhancePlayback. Done"
                                                         , LogLevel.LEVEL_DEBUG, null);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("EnableAutoEnhancePlayback. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
        }
        /// <summary>
        /// Returns true only when that DWORD equals 1. The key is opened for write and is therefore
        /// created if absent. A missing value makes the int unboxing throw NullReferenceException,
        /// and a value of another type throws InvalidCastException; both are logged and the result
        /// is false.
        /// </summary>
        public static bool IsAutoVideoProcessingEnabled()
        {
            bool autoVideoProcessEnabled = false;
            RegistryKey regKey = null;
            try
            {
                string subFolderPath = @"Software\Microsoft\Windows\CurrentVersion\VideoSettings";
                string keyName = "EnableAutoEnhanceDuringPlayback";
                regKey = OpenBaseRegistryKey(RegistryHive.CurrentUser, subFolderPath, true);
                if (regKey != null)
                {
                    int autoProcessEnhance = (int)regKey.GetValue(keyName);
                    if (autoProcessEnhance == 1)
                        autoVideoProcessEnabled = true;

                    LoggingServices.Instance.WriteLine<SystrayAppContext>("IsAutoVideoProcessingEnabled: Done"
                                                        , LogLevel.LEVEL_DEBUG, null);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("IsAutoVideoProcessingEnabled. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }

            return autoVideoProcessEnabled;
        }
        /// <summary>
        /// Reads keyName under the MIVOVEX root, or under the igfxcui root when cuiRoot is true, in the
        /// current user hive; with bFullPath true, subFolder is a complete path from the hive root. A
        /// null result means the key or value is absent or the read failed.
        /// </summary>
        public static object ReadHKCU(string subFolder, string keyName, bool cuiRoot = false, bool bFullPath = false)
        {
            object retValue = null;

            try
            {
                retValue = ReadRegistry(RegistryHive.CurrentUser, subFolder, keyName, cuiRoot, bFullPath);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("ReadHKCU. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }

            return retValue;
        }
        /// <summary>
        /// Machine-hive counterpart of ReadHKCU. With bFullPath true, subFolder is a complete path
        /// from the hive root, as in Driver_CUI_Info's read of the service key.
        /// </summary>
        public static object ReadHKLM(string subFolder, string keyName, bool cuiRoot = false, bool bFullPath = false)
        {
            object retValue = null;

            try
            {
                retValue = ReadRegistry(RegistryHive.LocalMachine, subFolder, keyName, cuiRoot, bFullPath);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("RKeyHKLM. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }

            return retValue;
        }
        /// <summary>
        /// Writes under the composed current-user path, creating the key if it is missing; the
        /// driver-escape fallback never applies to this hive.
        /// </summary>
        public static void WriteHKCU(string subFolder, string keyName, object value, RegistryValueKind kind, bool cuiRoot = false)
        {
            try
            {
                WriteRegistry(RegistryHive.CurrentUser, subFolder, keyName, value, kind, cuiRoot);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("WriteHKCU. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
        }
        /// <summary>
        /// Writes under the composed machine path. If the key cannot be opened or created,
        /// WriteRegistry retries through SetDriverRegistry, which handles only the 3D and MediaKeys
        /// sub-folders and only Binary or DWord values.
        /// </summary>
        public static void WriteHKLM(string subFolder, string keyName, object value, RegistryValueKind kind, bool cuiRoot = false)
        {
            try
            {
                WriteRegistry(RegistryHive.LocalMachine, subFolder, keyName, value, kind, cuiRoot);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("WriteHKLM. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
        }
        /// <summary>
        /// Deletes one value under the composed path. The key is opened for write, so a missing key
        /// is created empty before the deletion. DeleteValue on an absent name throws
        /// ArgumentException, which is logged.
        /// </summary>
        public static void DeleteRegistry(RegistryHive hive, string subFolder, string keyName, bool cuiRoot = false)
        {
            RegistryKey regKey = null;
            try
            {
                string subFolderPath = GetSubKeyValue(subFolder, cuiRoot);
                regKey = OpenBaseRegistryKey(hive, subFolderPath, true);
                if (regKey != null)
                {
                    regKey.DeleteValue(keyName);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("DeleteRegistry. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
        }
        /// <summary>
        /// Fixes the hive to the current user; DeleteRegistry already logs its own exceptions.
        /// </summary>
        public static void DeleteHKCU(string subFolder, string keyName, bool cuiRoot = false)
        {
            try
            {
                DeleteRegistry(RegistryHive.CurrentUser, subFolder, keyName, cuiRoot);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("DeleteHKCU. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
        }
        /// <summary>
        /// Fixes the hive to the local machine; no escape fallback exists for deletion.
        /// </summary>
        public static void DeleteHKLM(string subFolder, string keyName, bool cuiRoot = false)
        {
            try
            {
                DeleteRegistry(RegistryHive.LocalMachine, subFolder, keyName, cuiRoot);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("DeleteHKLM. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
        }
        /// <summary>
        /// Reads a value only if its stored kind equals kind, then converts it to T with invariant
        /// culture, so a DWord 5 read as string yields "5". It returns false, leaving data as
        /// default(T), when the subkey or value is missing, the kind differs, or the conversion
        /// fails. subFolder is used as given, not under a composed root.
        /// </summary>
        public static bool GetRegistryValue<T>(RegistryHive hive, string subFolder, string key, RegistryValueKind kind, out T data)
        {
            bool retValue = false;
            data = default(T);
            // The local registry (OpenBaseKey, as OpenRemoteBaseKey is absent under Mono), here in the
            // default view rather than the forced 64-bit view used by OpenBaseRegistryKey.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                if (baseKey != null)
                {
                    using (RegistryKey rKey = baseKey.OpenSubKey(subFolder, RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        if (rKey != null)
                        {
                            try
                            {
                                // GetValueKind throws when the value does not exist; the catch
                                // turns this into a false result.
                                RegistryValueKind regKind = rKey.GetValueKind(key);
                                if (regKind == kind)
                                {
                                    object value = rKey.GetValue(key, null);
                                    if (value != null)
                                    {
                                        // data is assigned only after ChangeType succeeds, so an
                                        // InvalidCastException or FormatException leaves it at
                                        // default(T).
                                        data = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                                        retValue = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetRegistryValue. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
                            }
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Creates or opens the composed key and sets the value with the caller's kind. The escape
        /// fallback runs only when the machine-hive key cannot be obtained, and it gets the bare
        /// subFolder because GetRegistryLocation matches on the sub-folder name.
        /// </summary>
        static void WriteRegistry(RegistryHive hive, string subFolder, string keyName, object value, RegistryValueKind kind, bool cuiRoot = false)
        {
            RegistryKey regKey = null;
            try
            {
                string subFolderPath = GetSubKeyValue(subFolder, cuiRoot);
                regKey = OpenBaseRegistryKey(hive, subFolderPath, true);
                if (regKey != null)
                {
                    // SetValue throws if value cannot be stored as kind; the catch logs it and
                    // nothing is retried.
                    regKey.SetValue(keyName, value, kind);
                }
                else if (hive == RegistryHive.LocalMachine)
                {
                    SetDriverRegistry(subFolder, keyName, value, kind);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("WriteRegistry. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
        }
        /// <summary>
        /// Puts subFolder under one of two fixed roots; an empty subFolder yields the root path
        /// ending in a backslash.
        /// </summary>
        private static string GetSubKeyValue(string subFolder, bool cuiRoot)
        {
            if (!cuiRoot)
            {
                return @"Software\Intel\Display\MIVOVEX\" + subFolder;
            }
            else
            {
                return @"Software\Intel\Display\igfxcui\" + subFolder;
            }
        }
        /// <summary>
        /// Opens the hive in the 64-bit view, so a 32-bit process on 64-bit Windows is not
        /// redirected to WOW6432Node. With bWrite it calls CreateSubKey, which opens or creates the
        /// key; without it the key is opened read-only and a missing key gives null. Disposing the
        /// base key leaves the returned subkey open for the caller to close, and exceptions such as
        /// access denied are logged and give null.
        /// </summary>
        private static RegistryKey OpenBaseRegistryKey(RegistryHive hive, string subFolderPath, bool bWrite = false)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                {
                    if(baseKey != null)
                    {
                        return bWrite ? baseKey.CreateSubKey(subFolderPath, RegistryKeyPermissionCheck.ReadWriteSubTree)
                                    : baseKey.OpenSubKey(subFolderPath, RegistryKeyPermissionCheck.ReadSubTree);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("OpenBaseRegistryKey. Exception:" + ex.Message + ex.InnerException?.ToString()
                                                   , LogLevel.LEVEL_ERROR, null);
            }
            return null;
        }

        /// <summary>
        /// Opens read-only, so a missing key yields null without creating anything, and returns the
        /// raw value object or null.
        /// </summary>
        static private object ReadRegistry(RegistryHive hive, string subFolder, string keyName, bool cuiRoot = false
                                            , bool bFullPath = false)
        {
            object retValue = null;
            RegistryKey regKey = null;
            try
            {
                string subFolderPath;
                if (!bFullPath)
                {
                    subFolderPath = GetSubKeyValue(subFolder, cuiRoot);
                }
                else
                {
                    subFolderPath = subFolder;
                }

                regKey = OpenBaseRegistryKey(hive, subFolderPath, false);
                if (regKey != null)
                {
                    // A null default makes a missing value come back as null, which callers such
                    // as Driver_CUI_Info read as not present.
                    retValue = regKey.GetValue(keyName, null);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("ReadRegistry. Exception:" + ex.Message + ex.InnerException?.ToString() + subFolder + keyName
                                                    , LogLevel.LEVEL_ERROR, null);
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
            return retValue;
        }
        /// <summary>
        /// Maps a sub-folder name to an escape location by exact, case-sensitive match. Any other
        /// name gives CUI_ESC_MAX_LOC, which SetDriverRegistry treats as unsupported and skips.
        /// </summary>
        private static MIVOVEXRegLocation GetRegistryLocation(string subFolder)
        {
            MIVOVEXRegLocation retLoc;
            switch (subFolder)
            {
                case "3D":
                    retLoc = MIVOVEXRegLocation.CUI_ESC_D3D;
                    break;
                case "MediaKeys":
                    retLoc = MIVOVEXRegLocation.CUI_ESC_MEDIA;
                    break;
                default:
                    retLoc = MIVOVEXRegLocation.CUI_ESC_MAX_LOC;
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDriverRegistry. Invalid Registry Sub Key" + subFolder
                                                       , LogLevel.LEVEL_ERROR, null);
                    break;
            }

            return retLoc;
        }
        /// <summary>
        /// Writes one value through the driver escape interface when the registry key itself could
        /// not be opened. Binary values send the byte array with its length as Size, DWord values
        /// are converted to uint with Size 4, and other kinds are logged and dropped.
        /// </summary>
        private static void SetDriverRegistry(string subFolder, string keyName, object value, RegistryValueKind kind)
        {
            try
            {
                // regAccess carries the location, value name and size to the escape call; Size is
                // set from the data sent in each case below.
                MIVOVEXRegAccess regAccess = new MIVOVEXRegAccess();
                regAccess.Location = GetRegistryLocation(subFolder);
                if(regAccess.Location != MIVOVEXRegLocation.CUI_ESC_MAX_LOC)
                {
                    // The escape interface is fetched only once the location is known to be
                    // supported.
                    EscapeCall ec = EscapeCall.GetEscapeInterface();
                    regAccess.ValueName = keyName;
                    switch(kind)
                    {
                        case RegistryValueKind.Binary:
                            // A Binary value must be a byte array; any other object makes the cast
                            // throw, and the outer catch logs it.
                            byte[] data = (byte[])value;
                            regAccess.Size = (uint)data.Length;
                            ec.SetRegistryBinary(regAccess, data);
                            break;
                        case RegistryValueKind.DWord:
                            regAccess.Size = 4;
                            // Convert.ToUInt32 throws OverflowException for a negative value such
                            // as -1, so only 0 to 4294967295 gets through to the escape call.
                            uint dwordData = Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                            ec.SetRegistryDWORD(regAccess, dwordData);
                            break;
                        default:
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDriverRegistry. Invalid Registry Value Kind" + subFolder + keyName
                                                              , LogLevel.LEVEL_ERROR, null);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDriverRegistry. Exception:" + ex.Message + ex.InnerException?.ToString() + subFolder + keyName
                                                    , LogLevel.LEVEL_ERROR, null);
            }
        }
    }
}
