using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using MIVOVEX.ML.BackgroundSysTray.Simulation;
using Xunit;
using DM = MIVOVEX.ML.BackgroundSysTray.Display.DisplayManager;

namespace Tests
{
    /// <summary>
    /// Display jobs (004 DisplayHandler / DisplayManager) on the simulated machine of
    /// stubs/Native/machine.json: an internal panel (UID 4160) and an HDMI monitor (UID 4353).
    /// </summary>
    public class DisplayTests
    {
        private readonly DisplayHandler handler = new DisplayHandler();

        public DisplayTests()
        {
            SimulatedMachine.Load(Path.Combine(Path.GetDirectoryName(typeof(SimulatedMachine).Assembly.Location), "stubs", "Native", "machine.json"));
        }

        private DisplayPayload Display(string uid)
        {
            return handler.GetDisplayinfo(false).Result.DisplayPayloads.Single(d => d.DeviceId == uid);
        }

        [Fact]
        public void DisplayInfoListsBothMonitorsWithModes()
        {
            List<DisplayPayload> displays = handler.GetDisplayinfo(true).Result.DisplayPayloads;

            Assert.Equal(new[] { "4160", "4353" }, displays.Select(d => d.DeviceId));
            Assert.Equal("DELL P2419H", displays[1].DisplayName);
            Assert.True(displays[0].Primary);
            Assert.Equal(1920, displays[1].XPos);
            Assert.Contains(displays[1].Modes, m => m.Width == 1280 && m.Height == 1024 && m.RefreshRate == 75);
        }

        [Fact]
        public void GeneralInfoComesFromTheEdid()
        {
            var info = handler.GetDisplayInformation(new DisplayEDIDPayload.DisplayEDIDRequestPayload { ForceEnumeration = true }).Result.DisplayEDIDPayloads;

            var hdmi = info.Single(i => i.DisplayId == 4353);
            Assert.Equal("7C6J4T2", hdmi.SerialNo.Trim());
            Assert.Equal(20.87, hdmi.HorizontalSize);
            Assert.Contains(hdmi.SupportedModes, m => m.Width == 1920 && m.Height == 1080 && m.RefreshRate == 50);
        }

        [Fact]
        public void ResolutionChangeShowsInDisplayInfo()
        {
            handler.GetDisplayinfo(true).Wait();

            DisplayResultPayload result = handler.SetDisplaySetting(new DisplaySetModeResolutionPayload { DeviceId = "4353", Width = 1280, Height = 720 }).Result;

            Assert.True(result.Success);
            Assert.Equal(1280, Display("4353").CurrentMode.Width);
        }

        [Theory]
        [InlineData("4353", 1234, 567)]
        [InlineData("999", 1280, 720)]
        public void UnsupportedResolutionOrUnknownDisplayFails(string uid, int width, int height)
        {
            handler.GetDisplayinfo(true).Wait();

            DisplayResultPayload result = handler.SetDisplaySetting(new DisplaySetModeResolutionPayload { DeviceId = uid, Width = width, Height = height }).Result;

            Assert.False(result.Success);
            Assert.Equal(1920, Display("4353").CurrentMode.Width);
        }

        [Fact]
        public void RefreshRateAndRotationChange()
        {
            handler.GetDisplayinfo(true).Wait();

            Assert.True(handler.SetDisplaySetting(new DisplaySetModeRefreshRatePayload { DeviceIds = new[] { "4353" }, RefreshRate = 50 }).Result.Success);
            Assert.True(handler.SetDisplaySetting(new DisplaySetModeOrientationPayload { DeviceId = "4160", Orientation = DisplayOrientation.Portrait }).Result.Success);

            Assert.Equal(50, Display("4353").CurrentMode.RefreshRate);
            Assert.Equal((int)DisplayOrientation.Portrait, Display("4160").CurrentMode.Orientation);
        }

        [Fact]
        public void ToggleSwitchesTheDisplayOffAndOn()
        {
            handler.GetDisplayinfo(true).Wait();

            Assert.Equal(0, DM.ToggleDisplayPower("4353").Result);
            Assert.False(Display("4353").Active);
            Assert.Equal(0, DM.ToggleDisplayPower("4353").Result);
            Assert.True(Display("4353").Active);
        }

        [Fact]
        public void MirrorThenExtendGivesTheDisplayItsOwnSourceAgain()
        {
            handler.GetDisplayinfo(true).Wait();

            Assert.Equal(0, DM.CloneDisplays("4353").Result);
            Assert.Equal("Clone", Display("4353").OperationMode);
            Assert.Equal(0, DM.ExtendDisplay("4353").Result);
            DisplayPayload hdmi = Display("4353");
            Assert.Equal("Extended", hdmi.OperationMode);
            Assert.NotEqual(Display("4160").OSDeviceName, hdmi.OSDeviceName);
        }

        [Fact]
        public void CustomScalingSetThenGet()
        {
            handler.GetDisplayinfo(true).Wait();

            DM.SetCustomScaling("4353", 90, 80);

            var scaling = DM.GetCustomScaling("4353");
            Assert.True(scaling.bEnabled);
            Assert.Equal(90u, scaling.customScalingX);
            Assert.Equal(80u, scaling.customScalingY);
        }
    }
}
