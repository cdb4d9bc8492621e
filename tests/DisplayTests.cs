/*
 * Drives display bridge commands through TrayRequest.Send against the simulated monitors, and
 * checks the outcome by reading Display_Info or Display_GeneralInfo back. Tests change
 * SimulatedMachine state either directly or through commands, so both the constructor and Dispose
 * call TrayRequest.ResetMachine and every test starts from the same two monitors. The Info,
 * Display and Send helpers block on the reply's Result and cast it to the payload type each
 * command returns. Because the class is in the Tray collection, xUnit never runs it in parallel
 * with other classes of that collection, which all share one TrayFixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using MIVOVEX.ML.BackgroundSysTray.Simulation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Display jobs through RequestHandler on the simulated machine of stubs/Native/machine.json:
    /// an internal panel (UID 4160) and an HDMI monitor (UID 4353).
    /// </summary>
    [Collection("Tray")] // the started tray gets the hot-plug push; forms shown before its Main runs keep the tray from starting under Mono
    public class DisplayTests : IDisposable
    {
        /// <summary>
        /// The fixture is kept only so the hot-plug test can inspect the pushes the tray sends to
        /// the app.
        /// </summary>
        private readonly TrayFixture tray;

        public DisplayTests(TrayFixture tray)
        {
            this.tray = tray;
            // Resetting here as well means a test starts clean even when the test before it
            // belonged to another Tray class that changes machine state without resetting it.
            Dispose();
        }

        public void Dispose() => TrayRequest.ResetMachine();

        private static List<DisplayPayload> Info()
        {
            // Display_Info is sent with no payload, and the reply's list is used as it comes back.
            return ((DisplayPayloadCollection)TrayRequest.Send(BridgeCommand.Display_Info).Result).DisplayPayloads;
        }

        private static DisplayPayload Display(string uid)
        {
            // Single throws when the UID is absent or appears twice, so a vanished monitor makes
            // the test fail at this point.
            return Info().Single(d => d.DeviceId == uid);
        }

        private static DisplayResultPayload Send(BridgeCommand command, object payload)
        {
            return (DisplayResultPayload)TrayRequest.Send(command, payload).Result;
        }

        [Fact]
        public void DisplayInfoListsBothMonitorsWithModes()
        {
            List<DisplayPayload> displays = Info();

            // Order matters here: the internal panel is listed before the HDMI monitor.
            Assert.Equal(new[] { "4160", "4353" }, displays.Select(d => d.DeviceId));
            Assert.Equal("DELL P2419H", displays[1].DisplayName);
            Assert.True(displays[0].Primary);
            // In the reset layout the HDMI monitor sits at x = 1920.
            Assert.Equal(1920, displays[1].XPos);
            Assert.Contains(displays[1].Modes, m => m.Width == 1280 && m.Height == 1024 && m.RefreshRate == 75);
        }

        [Fact]
        public void GeneralInfoComesFromTheEdid()
        {
            var info = ((DisplayEDIDPayload.DisplayEDIDPayloadCollection)TrayRequest.Send(BridgeCommand.Display_GeneralInfo, new DisplayEDIDPayload.DisplayEDIDRequestPayload()).Result).DisplayEDIDPayloads;

            // EDID payloads identify monitors by the numeric DisplayId, while Display_Info uses
            // the string DeviceId.
            var hdmi = info.Single(i => i.DisplayId == 4353);
            Assert.Equal("7C6J4T2", hdmi.SerialNo.Trim());
            // The physical width is compared as an exact double, so any change in how the EDID
            // size is converted breaks this assertion.
            Assert.Equal(20.87, hdmi.HorizontalSize);
            Assert.Contains(hdmi.SupportedModes, m => m.Width == 1920 && m.Height == 1080 && m.RefreshRate == 50);

            // An unused first standard-timing slot (01 01) is passed over: the next slot, 81 80, is 1280x1024 at 60 Hz.
            SimulatedMachine.Monitors.Single(m => m.Uid == 4353).Edid[38] = 1;
            SimulatedMachine.Monitors.Single(m => m.Uid == 4353).Edid[39] = 1;
            // The EDID array is edited in place on the simulated monitor, so asking again makes
            // the tray parse the changed bytes. ResetMachine in Dispose undoes the edit.
            info = ((DisplayEDIDPayload.DisplayEDIDPayloadCollection)TrayRequest.Send(BridgeCommand.Display_GeneralInfo, new DisplayEDIDPayload.DisplayEDIDRequestPayload()).Result).DisplayEDIDPayloads;
            Assert.Contains(info.Single(i => i.DisplayId == 4353).SupportedModes, m => m.Width == 1280 && m.Height == 1024 && m.RefreshRate == 60);
        }

        [Fact]
        public void ResolutionChangeShowsInDisplayInfo()
        {
            DisplayResultPayload result = Send(BridgeCommand.Display_Set_Mode_Resolution, new DisplaySetModeResolutionPayload { DeviceId = "4353", Width = 1280, Height = 720 });

            Assert.True(result.Success);
            Assert.Equal(1280, Display("4353").CurrentMode.Width);
        }

        [Theory]
        [InlineData("4353", 1234, 567)]
        [InlineData("999", 1280, 720)]
        public void UnsupportedResolutionOrUnknownDisplayFails(string uid, int width, int height)
        {
            // The first row asks for a size the HDMI monitor doesn't offer, and the second names
            // UID 999, which doesn't exist. Both must fail.
            DisplayResultPayload result = Send(BridgeCommand.Display_Set_Mode_Resolution, new DisplaySetModeResolutionPayload { DeviceId = uid, Width = width, Height = height });

            Assert.False(result.Success);
            // The HDMI monitor's starting width of 1920 must be unchanged after either failed
            // request.
            Assert.Equal(1920, Display("4353").CurrentMode.Width);
        }

        [Fact]
        public void RefreshRateAndRotationChange()
        {
            // The refresh-rate request takes an array of DeviceIds, unlike the single DeviceId
            // used by resolution and rotation.
            Assert.True(Send(BridgeCommand.Display_Set_Mode_RefreshRate, new DisplaySetModeRefreshRatePayload { DeviceIds = new[] { "4353" }, RefreshRate = 50 }).Success);
            Assert.True(Send(BridgeCommand.Display_Set_Mode_Rotation, new DisplaySetModeOrientationPayload { DeviceId = "4160", Orientation = DisplayOrientation.Portrait }).Success);
            // 9 is outside the orientation values, so the request is refused, and the Portrait set
            // just before it stays in force.
            Assert.False(Send(BridgeCommand.Display_Set_Mode_Rotation, new DisplaySetModeOrientationPayload { DeviceId = "4160", Orientation = (DisplayOrientation)9 }).Success);

            Assert.Equal(50, Display("4353").CurrentMode.RefreshRate);
            Assert.Equal((int)DisplayOrientation.Portrait, Display("4160").CurrentMode.Orientation);
        }

        [Fact]
        public void ToggleSwitchesTheDisplayOffAndOn()
        {
            // Toggle, mirror, extend, scaling, make-primary and position commands report success
            // as Result 0 rather than as a Success flag.
            Assert.Equal(0, Send(BridgeCommand.Display_Toggle_Active_InActive, new DisplayPayload { DeviceId = "4353" }).Result);
            Assert.False(Display("4353").Active);
            // The same request a second time switches the monitor back on, so this command flips
            // the state rather than setting it.
            Assert.Equal(0, Send(BridgeCommand.Display_Toggle_Active_InActive, new DisplayPayload { DeviceId = "4353" }).Result);
            Assert.True(Display("4353").Active);
        }

        [Fact]
        public void MirrorThenExtendGivesTheDisplayItsOwnSourceAgain()
        {
            Assert.Equal(0, Send(BridgeCommand.Display_Mirror_Primary, new DisplayPayload { DeviceId = "4353" }).Result);
            Assert.Equal("Clone", Display("4353").OperationMode);
            Assert.Equal(0, Send(BridgeCommand.Display_Extend_Primary, new DisplayPayload { DeviceId = "4353" }).Result);
            DisplayPayload hdmi = Display("4353");
            Assert.Equal("Extended", hdmi.OperationMode);
            // After extending, the HDMI monitor no longer shares the panel's OS device name as it
            // did while cloned.
            Assert.NotEqual(Display("4160").OSDeviceName, hdmi.OSDeviceName);
        }

        [Fact]
        public void CustomScalingSetThenGet()
        {
            // Custom scaling addresses the monitor by its numeric displayID, and the values come
            // back unsigned, which is why 90u and 80u are used below.
            Assert.True(Send(BridgeCommand.Display_Set_Custom_Scaling, new CustomScaling { displayID = 4353, customScalingX = 90, customScalingY = 80 }).Success);

            var scaling = (CustomScaling)TrayRequest.Send(BridgeCommand.Display_Get_Custom_Scaling, new DisplayPayload { DeviceId = "4353" }).Result;
            Assert.True(scaling.bEnabled);
            Assert.Equal(90u, scaling.customScalingX);
            Assert.Equal(80u, scaling.customScalingY);
        }

        [Fact]
        public void ScalingChangeShowsInDisplayInfo()
        {
            Assert.Equal(0, Send(BridgeCommand.Display_Set_Scaling, new DisplaySetScalingPayload { DeviceId = "4353", Scale = DisplayScaling.Centered }).Result);
            Assert.Equal((int)DisplayScaling.Centered, Display("4353").CurrentMode.Scaling);
        }

        [Fact]
        public void DetectFindsAnUnpluggedMonitor()
        {
            // Detect reports false while every monitor is still connected, and true once a change
            // has been found.
            Assert.False(Send(BridgeCommand.Display_Detect, null).Success);
            // Monitors[1] is the HDMI monitor, as the hot-plug test confirms when only 4160 is
            // left after disconnecting it.
            SimulatedMachine.Monitors[1].Connected = false;
            Assert.True(Send(BridgeCommand.Display_Detect, null).Success);
        }

        [Fact]
        public void MakePrimaryMovesThePrimaryToTheOrigin()
        {
            Assert.Equal(0, Send(BridgeCommand.Display_Make_Primary, new DisplayPayload { DeviceId = "4353" }).Result);
            DisplayPayload hdmi = Display("4353");
            // Making the HDMI monitor primary also moves it to x = 0, and the panel loses the
            // primary flag.
            Assert.True(hdmi.Primary && hdmi.XPos == 0);
            Assert.False(Display("4160").Primary);
        }

        [Fact]
        public void NewPositionsShowInDisplayInfo()
        {
            // The UID is carried in DisplayName here, and the new position puts the monitor below
            // the origin at y = 1080.
            var positions = new DisplaySetNewPositionPayload { NewPositions = new List<DisplaySetNewPosition> { new DisplaySetNewPosition { DisplayName = "4353", XPos = 0, YPos = 1080 } } };
            Assert.Equal(0, Send(BridgeCommand.Display_Apply_New_Display_Positions, positions).Result);
            DisplayPayload hdmi = Display("4353");
            Assert.Equal(new[] { 0, 1080 }, new[] { hdmi.XPos, hdmi.YPos });
        }

        [Fact]
        public void IdentifyShowsANumberedFormPerActiveMonitor()
        {
            // The UI thread can open or close forms while this enumerates OpenForms. The resulting
            // InvalidOperationException is turned into null, so the spin below simply tries again.
            Func<string[]> shown = () => { try { return Application.OpenForms.Cast<Form>().Select(f => f.Name).ToArray(); } catch (InvalidOperationException) { return null; } }; // changed while read
            var items = new[] { new IdentifyDisplaysItem { TargetID = "4160", MonitorNum = 1 }, new IdentifyDisplaysItem { TargetID = "4353", MonitorNum = 2 } };
            Assert.True(Send(BridgeCommand.Identify_Monitors, items).Success);
            // This waits up to 5 s for forms named Display1 and Display2, matching the MonitorNum
            // values sent, and then up to 10 s for every Display form to close on its own.
            Assert.True(SpinWait.SpinUntil(() => shown()?.Intersect(new[] { "Display1", "Display2" }).Count() == 2, 5000));
            Assert.True(SpinWait.SpinUntil(() => shown()?.Any(n => n.StartsWith("Display")) == false, 10000));
        }

        [Fact]
        public void HotplugPushesUpdateDisplayToTheApp()
        {
            Thread.Sleep(1000); // a change left by an earlier test pushes within 500 ms
            // Pushes collected before this point are dropped, so Push only sees the one caused by
            // this change.
            tray.Clear();
            SimulatedMachine.Monitors[1].Connected = false;
            // The event is raised after the model has been edited, so the tray's handler already
            // sees the monitor as disconnected.
            SimulatedMachine.RaiseDisplayChanged();
            // Push returns the matching message, or null when none arrives in time.
            Assert.NotNull(tray.Push("IGEData", "UpdateDisplay"));
            Assert.Equal(new[] { "4160" }, Info().Select(d => d.DeviceId));
        }
    }
}
