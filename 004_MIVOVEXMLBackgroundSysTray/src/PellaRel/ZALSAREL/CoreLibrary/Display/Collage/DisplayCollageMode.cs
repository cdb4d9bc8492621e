/*
 * Switches collage on or off and stores bezel sizes, both in one BezelStatus blob in the driver
 * registry. The collage path first asks the escape interface to set the collage state, then sets
 * the blob's bBezelStatus flag to match. The bezel path replaces the four sizes. Both read the
 * current blob, change their fields and write back the whole struct, so each keeps the other's
 * fields when the read succeeds. Every setter answers through Answer, and the getters build their
 * payloads from the same ReadBezel result.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;
using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    /// <summary>
    /// Collage (one desktop over several monitors) and its bezel correction, through the driver
    /// escape interface. Requests and answers are JSON; the bezel values and whether the bezel is
    /// shown (collage on) are kept as a BezelStatus blob in the driver's registry.
    /// </summary>
    public static class DisplayCollageMode
    {
        /// <summary>
        /// Size is the marshalled size of BezelStatus. It is both the length of the read buffer and
        /// the shortest blob that ReadBezel accepts.
        /// </summary>
        private static readonly MIVOVEXRegAccess BezelValue = new MIVOVEXRegAccess
        {
            ValueName = "BezelStatus",
            Location = MIVOVEXRegLocation.CUI_ESC_GENERIC,
            Size = (uint)Marshal.SizeOf(typeof(BezelStatus))
        };

        public static string SetCollageModeLegacy(string json)
        {
            // The Legacy and Yangra setters differ only in the payload type they deserialize. Only
            // CollageType is passed on.
            return SetCollage(JsonConvert.DeserializeObject<CollageModePayload>(json).CollageType);
        }

        public static string SetCollageModeYangra(string json)
        {
            return SetCollage(JsonConvert.DeserializeObject<CollageMonitorDeviceNamePayload>(json).CollageType);
        }

        public static string GetShowBezelFromRegistry(string json)
        {
            BezelStatus status;
            bool read = ReadBezel(out status);
            // Result tells whether the blob was read, and Success whether the bezel is shown. For
            // example, a blob that is read with a flag of 0 gives Result 0 and Success false.
            return JsonConvert.SerializeObject(new DisplayResultPayload { Result = read ? 0 : 1, Success = read && status.bBezelStatus != 0 });
        }

        public static string GetBezelValuesFromRegistry()
        {
            BezelStatus status;
            // When the read fails, status is a default struct, so all four sizes are 0 and Success
            // is false.
            bool read = ReadBezel(out status);
            return JsonConvert.SerializeObject(new DisplayBezelPayload
            {
                TopBezel = status.bezelTop,
                BottomBezel = status.bezelBottom,
                RightBezel = status.bezelRight,
                LeftBezel = status.bezelLeft,
                Success = read
            });
        }

        public static string SetBezelLegacy(string json)
        {
            return SetBezel(JsonConvert.DeserializeObject<CollageModePayload>(json).BezelInfo);
        }

        public static string SetBezelYangra(string json)
        {
            return SetBezel(JsonConvert.DeserializeObject<CollageModePayload>(json).BezelInfo);
        }

        private static string SetCollage(CollageType collageType)
        {
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotSupported;
            // Without an escape interface or collage support, status stays NotSupported and the
            // answer is Result 1.
            if (escape != null && escape.IsCollageSupported())
            {
                // Every collage type except UnCollageAll turns collage on.
                bool enable = collageType != CollageType.UnCollageAll;
                status = escape.SetCollageStatus(enable);
                if (status == NativeMethods.NTStatus.Success)
                {
                    // The bezel correction is shown while collage is on.
                    BezelStatus bezel;
                    // The read result is ignored. When the read fails, the struct starts from
                    // defaults, so zero sizes are written along with the flag.
                    ReadBezel(out bezel);
                    bezel.bBezelStatus = (byte)(enable ? 1 : 0);
                    // The answer reflects this registry write. The collage switch can succeed and
                    // the answer can still report failure.
                    status = escape.SetRegistryBinary(BezelValue, DriverInterface<BezelStatus>.GetByteArray(bezel));
                }
            }
            return Answer(status);
        }

        private static string SetBezel(CollageBezelInfo bezelInfo)
        {
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            if (escape == null)
            {
                return Answer(NativeMethods.NTStatus.NotSupported);
            }
            BezelStatus status;
            // The read keeps the stored bBezelStatus. Only the four sizes are replaced.
            ReadBezel(out status);
            status.bezelTop = bezelInfo.TopBezelSize;
            status.bezelBottom = bezelInfo.BottomBezelSize;
            status.bezelRight = bezelInfo.RightBezelSize;
            status.bezelLeft = bezelInfo.LeftBezelSize;
            return Answer(escape.SetRegistryBinary(BezelValue, DriverInterface<BezelStatus>.GetByteArray(status)));
        }

        private static bool ReadBezel(out BezelStatus status)
        {
            status = new BezelStatus();
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            byte[] data = new byte[BezelValue.Size];
            // Failed or short reads are rejected here, so GetStructure never gets fewer bytes than
            // the struct needs.
            if (escape == null || escape.GetRegistryBinary(BezelValue, ref data) != NativeMethods.NTStatus.Success || data == null || data.Length < BezelValue.Size)
            {
                return false;
            }
            status = DriverInterface<BezelStatus>.GetStructure(data);
            return true;
        }

        private static string Answer(NativeMethods.NTStatus status)
        {
            // Any status other than Success becomes Result 1 with Success false.
            bool success = status == NativeMethods.NTStatus.Success;
            return JsonConvert.SerializeObject(new DisplayResultPayload { Result = success ? 0 : 1, Success = success });
        }
    }
}
