/*
 * Adds, lists and deletes custom modes and switches collage and the bezel on the simulated
 * machine. Each test sends bridge commands with typed or anonymous payload objects through
 * TrayRequest.Send, then checks the effect with a second request: Display_Info for the mode list
 * of display 4353, Get_All_InitializationFeatures for whether the bezel is on, and
 * Display_GetCollageBezelYangra for the bezel sizes.
 */
using System.Linq;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using MIVOVEX.ML.BackgroundSysTray.Display;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Custom modes and collage through RequestHandler on the simulated driver; the HDMI monitor has UID 4353.
    /// Each test uses its own mode size, as the driver's custom modes outlive a test.
    /// </summary>
    public class CustomModeTests
    {
        public CustomModeTests()
        {
            TrayRequest.ResetMachine();
        }

        private static DisplayResultPayload Send(BridgeCommand command, object payload)
        {
            return (DisplayResultPayload)TrayRequest.Send(command, payload).Result;
        }

        private static bool Listed(int width, int height)
        {
            // Single throws unless exactly one display has DeviceId "4353", so a missing monitor
            // fails with an exception rather than returning false.
            var hdmi = ((DisplayPayloadCollection)TrayRequest.Send(BridgeCommand.Display_Info).Result).DisplayPayloads.Single(d => d.DeviceId == "4353");
            // Requires 60 Hz and IsCustom, so a built-in mode of the same size does not count as
            // listed.
            return hdmi.Modes.Any(m => m.Width == width && m.Height == height && m.RefreshRate == 60 && m.IsCustom);
        }

        private static bool BezelShown()
        {
            // The Success flag of the bezel-enable part of the reply is read as whether the bezel
            // is shown.
            return ((AllPayload)TrayRequest.Send(BridgeCommand.Get_All_InitializationFeatures, new AllRequestPayload()).Result)._bezelEnable.Success;
        }

        private static DisplayResultPayload AddBasic(ushort width, ushort height)
        {
            // Every basic mode added here uses the same refresh rate, colour mask, timing standard
            // and scan type; only the width and height change.
            return Send(BridgeCommand.Add_Basic_Custom_Settings, new DisplayBasicCustomPayload { DisplayUID = "4353", BasicModeParams = new Gen9BasicCustomMode { usXRes = width, usYRes = height, ucRRValue = 60, ucBppMask = 4, eTimingStd = Gen9_ModeTimingStd.CUI_ESC_CVT_STD, ucScanTypeMask = 1 } });
        }

        [Fact]
        public void BasicCustomModeIsListed()
        {
            // A Result of 0 is the success code for the add.
            Assert.Equal(0, AddBasic(1600, 1000).Result);
            Assert.True(Listed(1600, 1000));
        }

        [Fact]
        public void AdvancedCustomModeIsListedAndDeleted()
        {
            var mode = new Gen9AdvancedCustomMode { ucBppMask = 4, ucScanTypeMask = 1, usHActive = 1440, usHFrontPorch = 48, usHBackPorch = 80, usHSyncWidth = 32, usVActive = 900, usVFrontPorch = 3, usVBackPorch = 17, usVSyncWidth = 6, usVScanRate = 6000 };

            Assert.True(Send(BridgeCommand.Add_Advanced_Custom_Settings, new DisplayAdvancedCustomPayload { DisplayUID = "4353", AdvancedModeParams = mode }).Success);
            Assert.True(Listed(1440, 900));
            // The delete payload is an anonymous object carrying only DeviceId, Width and Height.
            Assert.Equal(0, Send(BridgeCommand.Delete_Custom_Settings, new { DeviceId = "4353", Width = 1440, Height = 900 }).Result);
            Assert.False(Listed(1440, 900));
        }

        [Fact]
        public void ZeroWidthIsABadParameter()
        {
            // A zero width is refused with BadParam before any mode is added.
            Assert.Equal((int)DispModeError.BadParam, AddBasic(0, 1000).Result);
        }

        [Fact]
        public void DeleteRemovesTheCustomModeOnce()
        {
            // The add's reply is not checked here; the first delete asserts that the mode was
            // there.
            AddBasic(1280, 800);
            var delete = new { DeviceId = "4353", Width = 1280, Height = 800 };

            Assert.Equal(0, Send(BridgeCommand.Delete_Custom_Settings, delete).Result);
            Assert.False(Listed(1280, 800));
            // The mode is already gone, so a second delete of it gives UNSUCCESSFUL.
            Assert.Equal((int)DispModeError.UNSUCCESSFUL, Send(BridgeCommand.Delete_Custom_Settings, delete).Result);
        }

        [Fact]
        public void CollageOnAndOffShowsAndHidesTheBezel()
        {
            Assert.True(Send(BridgeCommand.Display_CollageMode, new CollageModePayload { CollageType = CollageType.CollageHorizontal }).Success);
            Assert.True(BezelShown());

            // Collage is switched off with a different command and payload type than the one that
            // switched it on.
            Assert.True(Send(BridgeCommand.Display_CollageModeYangra, new CollageMonitorDeviceNamePayload { CollageType = CollageType.UnCollageAll }).Success);
            Assert.False(BezelShown());
        }

        [Fact]
        public void BezelSetIsReadBack()
        {
            // The four sides get distinct sizes (9, 10, 11, 12), so a swap of any two sides in the
            // reply fails the comparison.
            const int size = 9;
            Assert.True(Send(BridgeCommand.Display_SetCollageBezelYangra, new CollageModePayload { BezelInfo = new CollageBezelInfo { TopBezelSize = size, BottomBezelSize = size + 1, RightBezelSize = size + 2, LeftBezelSize = size + 3 } }).Success);

            var bezel = (DisplayBezelPayload)TrayRequest.Send(BridgeCommand.Display_GetCollageBezelYangra).Result;
            Assert.True(bezel.Success);
            // Compares the arrays element by element, in the order top, bottom, right, left.
            Assert.Equal(new[] { size, size + 1, size + 2, size + 3 }, new[] { bezel.TopBezel, bezel.BottomBezel, bezel.RightBezel, bezel.LeftBezel });
        }
    }
}
