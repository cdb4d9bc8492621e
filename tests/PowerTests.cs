/*
 * Checks power-feature jobs by setting a feature with one bridge command and reading it back for a
 * power source and plan through Power_Get_Enabled_Features. Set returns only the Success flag, and
 * Enabled picks the single entry for a source and plan, failing unless exactly one matches.
 * Settings persist in the shared tray across tests, so some tests record the earlier value first,
 * or set a value twice or put the selected plan back. The last test simulates OS power events by
 * writing power.json next to the tray's assembly and waits for the pushes that follow.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Power;
using Microsoft.Win32;
using MIVOVEX.ML.BackgroundSysTray;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Power jobs (PowerManager -> CorePowerManager -> EscapeCallGen9's power-conservation escape)
    /// on the simulated driver: the internal panel supports DPST, FBC, DPS (DRRS), PSR and ADT,
    /// DPST levels 0-6, DRRS refresh rates 60 and 48.
    /// </summary>
    [Collection("Tray")] // the started tray pushes power changes to its UI app
    public class PowerTests
    {
        private const PowerCharge AC = PowerCharge.AC, DC = PowerCharge.batteryPower;
        private readonly TrayFixture tray;

        public PowerTests(TrayFixture tray) { this.tray = tray; }

        private static bool Set(BridgeCommand command, object request)
        {
            return ((PowerResultPayload)TrayRequest.Send(command, request).Result).Success;
        }

        private static Power_Features Enabled(PowerCharge charge, PowerPlanTypes plan)
        {
            var plans = (List<PowerPlanFeatures>)TrayRequest.Send(BridgeCommand.Power_Get_Enabled_Features, new PowerRequestPayload { PowerCharge = charge }).Result;
            return plans.Single(p => p.PowerCharge == charge && p.PowerPlanTypes == plan).Features;
        }

        [Fact]
        public void PlanSetterChangesThatPlanAndPowerSourceOnly()
        {
            // The AC value is saved first so the test can show that changing the DC plan leaves AC
            // alone.
            bool onAC = Enabled(AC, PowerPlanTypes.BETTER_POWER_SAVINGS).EPSM;
            // Setting true and then false passes whatever value an earlier test stored.
            foreach (bool enable in new[] { true, false })
            {
                Assert.True(Set(BridgeCommand.Power_DPST_EPSM, new PowerRequestPayload { Enable = enable, PowerPlanTypes = PowerPlanTypes.BETTER_POWER_SAVINGS, PowerCharge = DC }));
                Assert.Equal(enable, Enabled(DC, PowerPlanTypes.BETTER_POWER_SAVINGS).EPSM);
            }
            Assert.Equal(onAC, Enabled(AC, PowerPlanTypes.BETTER_POWER_SAVINGS).EPSM);
        }

        [Fact]
        public void SelectedPlanIsTheOneActiveSchemeChanges()
        {
            Assert.True(Set(BridgeCommand.Power_Select_Plan, new PowerRequestPayload { PowerPlanTypes = PowerPlanTypes.DISBALE_POWER_SAVINGS, PowerCharge = DC }));
            // ActiveScheme is resolved to the plan just selected, so DPST turns on in that plan.
            Assert.True(Set(BridgeCommand.Power_DPST, new PowerRequestPayload { Enable = true, PowerPlanTypes = PowerPlanTypes.ActiveScheme, PowerCharge = DC }));
            Assert.True(Enabled(DC, PowerPlanTypes.DISBALE_POWER_SAVINGS).DPST);
            // ActiveScheme itself cannot be selected as a plan.
            Assert.False(Set(BridgeCommand.Power_Select_Plan, new PowerRequestPayload { PowerPlanTypes = PowerPlanTypes.ActiveScheme, PowerCharge = DC }));
            // The BETTER plan is put back as the selected DC plan for later tests; the result is
            // not checked.
            Set(BridgeCommand.Power_Select_Plan, new PowerRequestPayload { PowerPlanTypes = PowerPlanTypes.BETTER_POWER_SAVINGS, PowerCharge = DC });
        }

        [Fact]
        public void DpstLevelIsStoredForThePlan()
        {
            // Level 2 is set first so that setting 5 is a real change even if 5 was already
            // stored.
            Set(BridgeCommand.Power_DPST_Level, new PowerRequestPayload { Level = 2, PowerPlanTypes = PowerPlanTypes.BEST_POWER_SAVINGS, PowerCharge = AC });
            Assert.True(Set(BridgeCommand.Power_DPST_Level, new PowerRequestPayload { Level = 5, PowerPlanTypes = PowerPlanTypes.BEST_POWER_SAVINGS, PowerCharge = AC }));
            Assert.Equal(5, Enabled(AC, PowerPlanTypes.BEST_POWER_SAVINGS).DPSTLevel);
        }

        [Fact]
        public void EblgIsKeptByTheDriver()
        {
            Assert.True(Set(BridgeCommand.Power_Set_EBLG, new PowerRequestPayload { Enable = true }));
            // The driver keeps EBLG as a DWORD value of 1 under the D3D registry subkey.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.CUI_ROOT_REGKEY + Constants.REG_SUBKEY_D3D))
                Assert.Equal(1, key.GetValue("EBLG"));
        }

        [Fact]
        public void DrrsSwitchesRefreshRateSwitchingOnBattery()
        {
            // The DRRS commands carry no plan or source, and their effect is read back from the DC
            // BEST plan.
            Assert.True(Set(BridgeCommand.Power_Set_DRRS, new PowerRequestPayload { Enable = false }));
            Assert.False(Enabled(DC, PowerPlanTypes.BEST_POWER_SAVINGS).DPS);
            // The Level sent when turning DRRS on becomes BaseLowRefreshRate, and the level
            // command below then changes it from 60 to 48.
            Assert.True(Set(BridgeCommand.Power_Set_DRRS, new PowerRequestPayload { Enable = true, Level = 60 }));
            Power_Features features = Enabled(DC, PowerPlanTypes.BEST_POWER_SAVINGS);
            Assert.True(features.DPS);
            Assert.Equal(60u, features.DPSPARAMS.BaseLowRefreshRate);
            Assert.True(Set(BridgeCommand.Power_Set_DRRS_Level, new PowerRequestPayload { Level = 48 }));
            Assert.Equal(48u, Enabled(DC, PowerPlanTypes.BEST_POWER_SAVINGS).DPSPARAMS.BaseLowRefreshRate);
        }

        [Fact]
        public void AdaptiveBrightnessChangesTheActivePlanOnAC()
        {
            // The change is read from the AC BETTER plan, which the test expects to be the active
            // plan on AC.
            Assert.True(Set(BridgeCommand.Power_AdaptiveBrightness, new PowerRequestPayload { Enable = false }));
            Assert.False(Enabled(AC, PowerPlanTypes.BETTER_POWER_SAVINGS).ADT);
            Assert.True(Set(BridgeCommand.Power_AdaptiveBrightness, new PowerRequestPayload { Enable = true }));
            Assert.True(Enabled(AC, PowerPlanTypes.BETTER_POWER_SAVINGS).ADT);
        }

        [Fact]
        public void LaceIsUnsupportedOnThisGenerationAndAMissingPayloadFails()
        {
            // LACE fails for panel 4160 even though the request is well formed, and a null payload
            // gives false rather than an exception.
            Assert.False(Set(BridgeCommand.Power_Set_Lace, new PowerRequestPayload { Enable = true, DisplayId = "4160" }));
            Assert.False(Set(BridgeCommand.Power_DPST, null));
        }

        [Fact]
        public void AllInitializationFeaturesReportTheAdapterAndTheChange()
        {
            // PSR is switched off on DC BEST without checking the result. The assertions below
            // then show it is reported disabled but still supported.
            Set(BridgeCommand.Power_Panel_Self_Refresh, new PowerRequestPayload { Enable = false, PowerPlanTypes = PowerPlanTypes.BEST_POWER_SAVINGS, PowerCharge = DC });
            var all = ((PowerFeatureSettingsPayload)TrayRequest.Send(BridgeCommand.Power_Get_All_Initialization_Features).Result).PowerFeatureSettings.Single();
            Assert.Equal(50594u, all._adapterId.LowPart);
            Assert.False(all._enabledFeatures.Single(p => p.PowerCharge == DC && p.PowerPlanTypes == PowerPlanTypes.BEST_POWER_SAVINGS).Features.PSR);
            Assert.True(all._supportedFeatures.Single(p => p.PowerCharge == DC && p.PowerPlanTypes == PowerPlanTypes.BEST_POWER_SAVINGS).Features.PSR);
            // Three plans for each of the two power sources give six supported entries.
            Assert.Equal(6, all._supportedFeatures.Count);
        }

        [Fact]
        public void SupportedFeaturesListEveryPlanOfThePowerSource()
        {
            var plans = (List<PowerPlanFeatures>)TrayRequest.Send(BridgeCommand.Power_Get_Supported_Features, new PowerRequestPayload { PowerCharge = DC }).Result;
            // The plans come back in this fixed order for a power source, and each of them
            // supports DPST and EPSM but not LACE.
            Assert.Equal(new[] { PowerPlanTypes.BEST_POWER_SAVINGS, PowerPlanTypes.BETTER_POWER_SAVINGS, PowerPlanTypes.DISBALE_POWER_SAVINGS }, plans.Select(p => p.PowerPlanTypes).ToArray());
            Assert.All(plans, p => Assert.True(p.PowerCharge == DC && p.Features.DPST && p.Features.EPSM && !p.Features.LACE));
        }

        /// <summary>The OS's power events, from writing power.json (stubs/Native/SimulatedPower.cs) beside the tray.</summary>
        [Fact]
        public void PowerEventsPushPowerChangeToTheApp()
        {
            string power = Path.Combine(Path.GetDirectoryName(typeof(PowerManager).Assembly.Location), "power.json");
            tray.Clear();
            try
            {
                // A single write that marks the system suspended must bring exactly one
                // PowerSettingsChange.
                File.WriteAllText(power, "{\"activeScheme\":\"a1841308-3541-4fab-bc81-f71556f20b4a\",\"suspended\":true}");
                Assert.NotNull(tray.Push("Result", "PowerSettingsChange"));
                Assert.Null(tray.Push("Result", "PowerSettingsChange", 2));   // one push for one write
                // Changing suspended from true to false must push PowerResume, with IGEData
                // PowerChange.
                Process.Start("sed", "-i s/true/false/ " + power).WaitForExit();   // replaces the file
                Assert.Equal("PowerChange", (string)tray.Push("Result", "PowerResume")?["IGEData"]);
                // Adding powerSource DC must push PowerStatus.
                File.WriteAllText(power, "{\"activeScheme\":\"a1841308-3541-4fab-bc81-f71556f20b4a\",\"powerSource\":\"DC\"}");
                Assert.Equal("PowerChange", (string)tray.Push("Result", "PowerStatus")?["IGEData"]);
            }
            finally
            {
                // Deleting in finally keeps a leftover file from feeding stale events to later
                // runs.
                File.Delete(power);
            }
        }
    }
}
