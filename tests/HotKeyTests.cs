/*
 * Checks the tray's hot-key jobs end to end. Requests go through the tray fixture used as a
 * UiPeer, real key presses are sent to the X display with xdotool, and a press counts only when
 * the tray pushes HotKeyDown back. The constructor turns the EnableHotKeys preference and the hot
 * keys on before every test, so a test that switches either off doesn't carry that into the next.
 * Current reads the single registered combination and Combination turns it into xdotool syntax, so
 * Press can replay whatever combination an earlier test left.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.HotKey;
using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Jobs H1-H5 over the tray's connection; keys pressed on the X display with xdotool.</summary>
    [Collection("Tray")]
    public class HotKeyTests
    {
        private readonly UiPeer ui;

        public HotKeyTests(TrayFixture tray)
        {
            ui = tray;
            // The preference is written to the database first, then the keys are switched on
            // through the job, and both must succeed.
            Enable(true);
            Toggle(true);
        }

        private static void Enable(bool on) =>
            SystrayAppContext.Database.SavePreferencesAsync(new PreferencesTable { Name = "EnableHotKeys", Value = on.ToString() }).Wait();

        private void Toggle(bool on) => Assert.Equal(true, (bool)ui.Response("HotKey_Toggle", new HotKeyTogglePayload { Enable = on })["Success"]);

        private bool Set(HotKeyDownEnum modifier, Keys key, HotKeyActionID action = HotKeyActionID.HKAID_Open_MIVOVEX) => (bool)ui.Response("HotKey_SetKeys",
            new HotKeyPayload { HotKeyAction = action, HotKeyEnum = modifier, HotKeyIntValue = (int)key })["Success"];

        // HotKeyEnum holds MOD_* bits: alt 1, ctrl 2, shift 4.
        private static string Combination(JToken payload) =>
            new[] { "", "alt+", "ctrl+", "ctrl+alt+", "shift+", "alt+shift+", "ctrl+shift+" }[(int)payload["HotKeyEnum"]] + payload["HotKeyStrValue"];

        /// <summary>
        /// Single fails unless exactly one hot key is reported, and it must be the open-app action.
        /// </summary>
        private string Current()
        {
            var payload = ui.Response("HotKey_GetKeys")["HotKeyPayloads"].Single();
            Assert.Equal((int)HotKeyActionID.HKAID_Open_MIVOVEX, (int)payload["HotKeyAction"]);
            return Combination(payload);
        }

        /// <summary>Presses the keys; true when the tray pushes HotKeyDown.</summary>
        private bool Press(string keys)
        {
            // Earlier pushes are dropped so an old HotKeyDown can't count as this press.
            ui.Clear();
            // Waiting for xdotool to exit ensures the keys were sent before the wait for the push
            // begins, which is limited by the 3 passed to Push.
            Process.Start("xdotool", "key " + keys).WaitForExit();
            return ui.Push("IGEData", "HotKeyDown", 3) != null;
        }

        [Fact]
        public void H1_InitializeRegistersAndToggleTurnsKeysOffAndOn()
        {
            Toggle(false);
            Assert.Equal(true, (bool)ui.Response("InitializeHotKeys")["Success"]);
            var keys = Current();
            Assert.True(Press(keys));
            Toggle(false);
            Assert.False(Press(keys));
            Assert.Equal(keys, Current()); // GetKeys shows the working combination also while off
            Toggle(true);
            Assert.True(Press(keys));
        }

        [Fact]
        public void H3_SetKeysReplacesTheCombinationAndRefusesNoKeyOrAnUnhandledAction()
        {
            var old = Current();
            // A key different from the current one is picked so the set is a real change; for
            // example, when the current combination is ctrl+shift+F5, F6 is used.
            var key = old == "ctrl+shift+F5" ? Keys.F6 : Keys.F5;
            Assert.True(Set(HotKeyDownEnum.CTRL_SHIFT, key));
            // An action the job doesn't handle is refused, and the next line shows it left the new
            // combination unchanged.
            Assert.False(Set(HotKeyDownEnum.CTRL_SHIFT, Keys.F8, HotKeyActionID.RotateDisplayHotkey270Degree));
            Assert.Equal("ctrl+shift+" + key, Current());
            Assert.True(Press("ctrl+shift+" + key));
            Assert.False(Press(old));
            Assert.False(Set(HotKeyDownEnum.CTRL_SHIFT, Keys.None));
            Assert.True(Press("ctrl+shift+" + key));   // the refused set leaves the key in force
        }

        [Fact]
        public void H4_RestoreGivesCtrlF1Back()
        {
            Assert.True(Set(HotKeyDownEnum.ALT, Keys.F7));
            // Restore answers with the default, which has modifier value 2 (ctrl) and key F1.
            var restored = ui.Response("HotKey_Restore")["HotKeyPayloads"].Single();
            Assert.Equal("ctrl+F1", Combination(restored));
            Assert.True(Press("ctrl+F1"));
            Assert.False(Press("alt+F7"));
        }

        [Fact]
        public void H5_PressedHotKeyOpensTheAppOnlyWhileThePreferenceIsOn()
        {
            var opened = Path.GetTempPath() + Guid.NewGuid();
            // A fresh temporary path makes the app opening visible as a new file; the test expects
            // the tray to run this command to open the app.
            Environment.SetEnvironmentVariable("IGCC_UIAPP_COMMAND", "touch " + opened);
            var keys = Current();
            Enable(false);
            // With the preference off, the key brings neither a HotKeyDown push nor the file.
            Assert.False(Press(keys));
            Assert.False(File.Exists(opened));
            Enable(true);
            Assert.True(Press(keys));
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 5000));
        }
    }
}
