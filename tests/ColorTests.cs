/*
 * Sends colour, output-format and HDMI connector commands to the tray through TrayRequest.Send and
 * then reads the driver's state back, either through EscapeCall getters or through a raw escape
 * built by Escape. Send wraps a bare list of JSON members with the DeviceId, so each payload
 * string here has no braces of its own. Each test checks the reply's Result or Success as well as
 * the stored value. The last tests check the error codes given for adaptive sync and for a display
 * ID the machine does not have.
 */
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using MIVOVEX.ML.BackgroundSysTray;
using Xunit;
using G9 = MIVOVEX.ML.BackgroundSysTray.EscapeCallGen9;
using PZCStatus = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;

namespace Tests
{
    /// <summary>
    /// Colour and connector jobs on the HDMI monitor (UID 4353) of the simulated machine; each set is
    /// read back from the driver through the escape interface.
    /// </summary>
    public class ColorTests
    {
        /// <summary>
        /// The UID of the HDMI monitor, used both as the DeviceId of each request and as the
        /// display ID of each read-back.
        /// </summary>
        private const int Hdmi = 4353;

        /// <summary>
        /// xUnit builds a new instance for each test, so the machine is reset before every test and
        /// no setting carries over from an earlier one.
        /// </summary>
        public ColorTests()
        {
            TrayRequest.ResetMachine();
        }

        private static DisplayResultPayload Send(BridgeCommand command, string payload, int deviceId = Hdmi)
        {
            // Builds the JSON by concatenation: the payload "\"Hue\":30" becomes
            // {"DeviceId":"4353","Hue":30}. The payload must hold at least one member, or a
            // trailing comma is left. Result blocks until the reply arrives, and the cast throws
            // if the reply is not a DisplayResultPayload.
            return (DisplayResultPayload)TrayRequest.Send(command, "{\"DeviceId\":\"" + deviceId + "\"," + payload + "}").Result;
        }

        private static T Escape<T>(G9.CUI_COM_FUNCTIONS function, T args) where T : struct
        {
            // Only the minor code changes with the function; the other header fields are the same
            // for every escape in these tests.
            var header = new GFX_ESCAPE_HEADER { ulMajorEscapeCode = 1, usEscapeVersion = 2, usFileVersion = 1, uiMinorEscapeCode = (uint)function };
            // Fails the test before the struct is used if the driver does not report success; args
            // is passed by ref, so the copy returned below holds what the driver wrote into it.
            Assert.Equal(NativeMethods.NTStatus.Success, DriverInterface<T>.InvokeDriverEscape(header, ref args));
            return args;
        }

        [Fact]
        public void BrightnessAndContrastSetTheGammaRamp()
        {
            // The brightness and contrast elements carry equal red, green and blue values, so one
            // channel's ramp entry is enough to check.
            string b = "{\"lRed\":20,\"lGreen\":20,\"lBlue\":20}";
            string c = "{\"lRed\":50,\"lGreen\":50,\"lBlue\":50}";

            var reply = Send(BridgeCommand.Display_ColorBrightness, "\"Element\":{\"BrightnessDisplayColorElements\":" + b + ",\"ContrastDisplayColorElements\":" + c + "}");
            Assert.Equal(0, reply.Result);
            Assert.True(reply.Success);
            MIVOVEX_Gamma ramp = EscapeCall.GetEscapeInterface().GetDisplayColorsFeatures(Hdmi).GammaData;
            // The first green entry expected for brightness 20 and contrast 50.
            Assert.Equal(5120u, ramp.Green[0]);
            Assert.Equal(256u, ramp.usValidEntries);   // the 256 entries the tray computes, no tail of an earlier ramp
        }

        [Fact]
        public void HueSaturationSetsTheCscMatrix()
        {
            Assert.Equal(0, Send(BridgeCommand.Display_ColorHueSaturation, "\"Hue\":30,\"Saturation\":20").Result);

            // Reads back the hue-and-saturation matrix, not the custom wide-gamut one checked
            // further down.
            var csc = Escape(G9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS, new G9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS { ulDisplayID = Hdmi, eMatrixType = G9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType });
            // Checks only that this coefficient has moved away from zero, not its value.
            Assert.NotEqual(0f, csc.stConfigParams.flCSCCoefecients[1]);
        }

        [Theory]
        [InlineData(BridgeCommand.Display_ColorYCbCr, "\"YCbCr\":true")]
        [InlineData(BridgeCommand.Display_ColorAccuracy, "\"ColorAccuracy\":true")]
        public void YCbCrAndColorAccuracyAreReadBack(BridgeCommand command, string payload)
        {
            Assert.Equal(0, Send(command, payload).Result);
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            // The ternary picks the getter that matches the command of this row.
            Assert.True(command == BridgeCommand.Display_ColorYCbCr ? escape.GetYCbCr(Hdmi) : escape.GetColorAccuracyValue(Hdmi));
        }

        [Fact]
        public void ColorGamutSendsTheExpansionTableOfTheLevel()
        {
            // Hue and saturation are left at 0, so only the expansion level sets the table.
            Assert.Equal(0, Send(BridgeCommand.Display_HueSatColorGamut, "\"Hue\":0,\"Saturation\":0,\"GamutExpansionLevel\":3").Result);

            // Uses the _WG variant of the arguments struct, which carries the custom wide-gamut
            // parameters.
            var wg = Escape(G9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS, new G9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG { ulDisplayID = Hdmi, eMatrixType = G9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType });
            Assert.Equal(1, wg.stCustomWGParams.bEnableGamutExpansion);
            // An exact float comparison, so it holds only if the driver stores the same float
            // value.
            Assert.Equal(6.4f, wg.stCustomWGParams.flGELUTCoefficients[6]);
            // InRange is inclusive at both ends.
            Assert.InRange(wg.stCustomWGParams.flCSCCoefecients[0], 0.5f, 1.5f);
        }

        [Theory]
        [InlineData(BridgeCommand.Display_ColorDepth, "\"ColorDepth\":8", OverrideOutputEncoding.RGB, OverrideOutputBPC.BPC_10)]
        [InlineData(BridgeCommand.Display_ColorFormat, "\"ColorFormat\":16", OverrideOutputEncoding.YCBCR_444, OverrideOutputBPC.BPC_10)]
        public void ColorDepthAndFormatSetTheOutputFormat(BridgeCommand command, string payload, OverrideOutputEncoding encoding, OverrideOutputBPC bpc)
        {
            // Sets colour depth 8 before every row so both rows start from the same format; in the
            // ColorDepth row the command is therefore sent twice.
            Send(BridgeCommand.Display_ColorDepth, "\"ColorDepth\":8");
            DisplayResultPayload result = Send(command, payload);

            var format = new PellaRel.ZALSAREL.CoreLibrary.Display.Model.OverrideOutputFormatPayload();
            // Reads through the interface for this display into format, which the call fills by
            // ref.
            new EscapeCall().GetEscapeInterface(Hdmi).GetOverrideOutputFormat(Hdmi, ref format);
            Assert.True(result.Success);
            Assert.Equal(encoding, format.OutputEncoding);
            Assert.Equal(bpc, format.OutputBPC);
        }

        [Theory]
        [InlineData(BridgeCommand.Display_Set_Adaptive_Sync)]
        [InlineData(BridgeCommand.Display_Set_Adaptive_Sync_HighFPS)]
        [InlineData(BridgeCommand.Display_Set_Adaptive_Sync_LowFPS)]
        public void AdaptiveSyncIsNotSupportedOnGen9(BridgeCommand command)
        {
            DisplayResultPayload result = Send(command, "\"Values\":true");

            Assert.False(result.Success);
            // The expected code is cast to int because Result is an int.
            Assert.Equal((int)DispModeError.BadParam, result.Result);
        }

        [Theory]
        [InlineData(BridgeCommand.Display_Set_Display_Processing, "\"Enable\":true", 0x11)]
        [InlineData(BridgeCommand.Display_Set_Quantization_Range, "\"Range\":2", 2)]
        [InlineData(BridgeCommand.Display_Set_Aspect_Ratio, "\"Value\":1", 1)]
        public void ConnectorSettingsReachTheInfoframe(BridgeCommand command, string payload, int expected)
        {
            Assert.True(Send(command, payload).Success);

            var connector = new MIVOVEX.ML.BackgroundSysTray.Display.ConnectorFeatures();
            EscapeCall.GetEscapeInterface().GetHDMIConectorInfo(Hdmi, ref connector);
            // Picks the connector field that the row's command sets; for example,
            // Display_Processing with "Enable":true is expected to give 0x11.
            int actual = command == BridgeCommand.Display_Set_Display_Processing ? (int)connector.displayProcessing.CurrentITContent
                : command == BridgeCommand.Display_Set_Quantization_Range ? (int)connector.quantizationRange.CurrentQRange : (int)connector.aspectRatio.CurrentRatio;
            Assert.Equal(expected, actual);
        }

        /// <summary>
        /// 99 is not a display of the simulated machine. The two rows compare against different
        /// enums: the PZCStatus alias, and the NativeMethods that the using directives bring in.
        /// unchecked keeps the compile-time cast from failing should a status value lie beyond
        /// int.MaxValue.
        /// </summary>
        [Theory]
        [InlineData(BridgeCommand.Display_ColorFormat, 99, "\"ColorFormat\":2", unchecked((int)PZCStatus.InvalidParameters))]
        [InlineData(BridgeCommand.Display_Set_Aspect_Ratio, 99, "\"Value\":1", unchecked((int)NativeMethods.NTStatus.NotSupported))]
        public void UnknownDisplayGivesTheError(BridgeCommand command, int deviceId, string payload, int expected)
        {
            DisplayResultPayload result = Send(command, payload, deviceId);

            Assert.False(result.Success);
            Assert.Equal(expected, result.Result);
        }
    }
}
