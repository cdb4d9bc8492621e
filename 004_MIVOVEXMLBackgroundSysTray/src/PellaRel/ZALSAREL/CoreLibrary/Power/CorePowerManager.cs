/*
 * Changes and reports graphics-driver power features, answering every call with a JSON string. The
 * plan-bound toggles, the DPST level and EPSM all go through Change. Change deserializes the plan,
 * resolves ActiveScheme from _activePlan, reads the feature block with a GET escape, lets a
 * ChangeBlock edit it, and writes it back with SET. EBLG, LACE and DRRS instead make single escape
 * calls through Status. _activePlan is static state shared by the whole process and written only
 * by SetPowerPlan, so ActiveScheme requests depend on earlier SetPowerPlan calls; until one is
 * made, both sources resolve to BETTER_POWER_SAVINGS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Power;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.Customization;
using Newtonsoft.Json;
using static MIVOVEX.ML.BackgroundSysTray.EscapeCallGen9;

namespace PellaRel.ZALSAREL.CoreLibrary.Power
{
    /// <summary>
    /// Power settings of the graphics driver, through EscapeCallGen9's power-conservation escape:
    /// each setter reads the feature block of one power source and plan, changes one field and
    /// writes the block back. Requests and results travel as JSON (PowerPlanPayload, LUIDPayload
    /// in; PowerResultPayload, PowerFeatureSettingsPayload out).
    /// </summary>
    public static class CorePowerManager
    {
        /// <summary>
        /// Edits, in place, the block that Change has read. Returning false refuses the change:
        /// nothing is written back and the answer is Success=false.
        /// </summary>
        private delegate bool ChangeBlock(EscapeCallGen9 gen9, ref COM_ESC_POWER_CONSERVATION_ARGS args);

        // Plan selected by SetPowerPlan per power source; ActiveScheme resolves to it.
        private static readonly Dictionary<PowerCharge, PowerPlanTypes> _activePlan = new Dictionary<PowerCharge, PowerPlanTypes>
        {
            { PowerCharge.AC, PowerPlanTypes.BETTER_POWER_SAVINGS }, { PowerCharge.batteryPower, PowerPlanTypes.BETTER_POWER_SAVINGS }
        };

        /// <summary>
        /// PSR, DPST and adaptive brightness share SetFeature. Enabling is refused when the driver
        /// does not report the feature's supported bit.
        /// </summary>
        public static string SetPanelSelfRefresh(bool enable, string powerPlan, string adapterId) { return SetFeature(enable, powerPlan, PowerFeatureTypes.PSR); }

        public static string SetDPST(bool enable, string powerPlan, string adapterId) { return SetFeature(enable, powerPlan, PowerFeatureTypes.DPST); }

        public static string SetAdaptiveBrightness(bool enable, string powerPlan, string adapterId) { return SetFeature(enable, powerPlan, PowerFeatureTypes.ADT); }

        public static string SetDPSTLevel(int level, string powerPlan, string adapterId)
        {
            return Change(powerPlan, (EscapeCallGen9 gen9, ref COM_ESC_POWER_CONSERVATION_ARGS args) =>
            {
                // Valid levels run from 0 up to and including the driver-reported
                // NumOfAvailableAggrLevel. For example, with 5 available, 0 through 5 pass, while
                // -1 or 6 return false and nothing is written.
                if (level < 0 || level > (int)args.OpParameters.FeatureSettingsParam.DpstParams.NumOfAvailableAggrLevel)
                {
                    return false;
                }
                args.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel = (uint)level;
                return true;
            });
        }

        public static string SetEPSM(bool enable, string powerPlan, string adapterId)
        {
            return Change(powerPlan, (EscapeCallGen9 gen9, ref COM_ESC_POWER_CONSERVATION_ARGS args) =>
            {
                // Disabling is always accepted. Enabling needs IsEPSMSupported to be exactly 1;
                // any other value refuses the write.
                if (enable && args.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMSupported != 1)
                {
                    return false;
                }
                args.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled = (uint)(enable ? 1 : 0);
                return true;
            });
        }

        /// <summary>
        /// The feature word has no EBLG bit and the setting has no plan: the driver keeps it as a
        /// DWORD (1 on, 0 off) in its D3D registry location, written through the registry escape.
        /// </summary>
        public static string SetEBLG(bool enable, string adapterId)
        {
            var access = new MIVOVEXRegAccess { ValueName = "EBLG", Location = MIVOVEXRegLocation.CUI_ESC_D3D, Size = 4 };
            // The registry escape writes 1 or 0; the answer reflects only whether that escape
            // returned Success.
            return Result(Status(escape => escape.SetRegistryDWORD(access, (uint)(enable ? 1 : 0))));
        }

        public static string SetLace(bool enable, string displayId)
        {
            return Result(Status(escape => escape.SetLace(enable)));
        }

        public static string SetDRRS(bool enable, uint level, string adapterId)
        {
            // DRRS is switched first. If the switch fails, the && skips the level call. The level
            // is written only when enabling with a nonzero level. For example, enable=true with
            // level=0 succeeds on the switch alone, and enable=false with level=3 never touches
            // the level.
            return Result(Status(escape => escape.SetDRRS(enable)) && (!enable || level == 0 || Status(escape => escape.SetDRRSLevel(level))));
        }

        public static string SetDRRSLevel(uint level, string adapterId)
        {
            return Result(Status(escape => escape.SetDRRSLevel(level)));
        }

        /// <summary>
        /// Selects the plan that ActiveScheme stands for on the given power source.
        /// </summary>
        public static string SetPowerPlan(string powerPlan, string adapterId)
        {
            // The JSON text "null" deserializes to null and is refused just below. Malformed JSON
            // throws out of this method, since it has no try block.
            PowerPlanPayload plan = JsonConvert.DeserializeObject<PowerPlanPayload>(powerPlan);
            // ActiveScheme is the alias this method defines, so it cannot itself be stored as a
            // plan.
            if (plan == null || plan.PowerPlanTypes == PowerPlanTypes.ActiveScheme)
            {
                return Result(false);
            }
            // Overwrites the entry for this power source. Later ActiveScheme requests on that
            // source, through Change, resolve to this plan.
            _activePlan[plan.PowerCharge] = plan.PowerPlanTypes;
            return Result(true);
        }

        /// <summary>
        /// Supported and enabled features of every plan, both power sources, for each adapter of the driver.
        /// </summary>
        public static string GetAllInitializationFeatures()
        {
            var payload = new PowerFeatureSettingsPayload { PowerFeatureSettings = new List<PowerFeatureSettings>() };
            // The shared interface from GetEscapeInterface supplies the feature lists; a
            // separately constructed EscapeCall is used only to enumerate adapters.
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            List<PowerPlanFeatures> supported = new List<PowerPlanFeatures>();
            List<PowerPlanFeatures> enabled = new List<PowerPlanFeatures>();
            var adapters = new EscapeCall().GetGraphicsAdapters(false).Where(a => a.bIntelAdapter).ToList();
            // The escape interface is the driver's, the same for each of its adapters: its lists are read once.
            if (adapters.Count > 0)
            {
                // The AC lists are read before the battery lists, so each combined list holds the
                // AC plan entries first, then the battery ones.
                foreach (PowerCharge charge in new[] { PowerCharge.AC, PowerCharge.batteryPower })
                {
                    supported.AddRange(GetPowerFeatures(escape, charge, false));
                    enabled.AddRange(GetPowerFeatures(escape, charge, true));
                }
            }
            foreach (var adapter in adapters)
            {
                // Every adapter gets the same two list objects, so its entries differ only in
                // _adapterId.
                payload.PowerFeatureSettings.Add(new PowerFeatureSettings
                {
                    _adapterId = new LUIDPayload { LowPart = adapter.AdapterID.LowPart, HighPart = adapter.AdapterID.HighPart },
                    _supportedFeatures = supported,
                    _enabledFeatures = enabled,
                });
            }
            // With no flagged adapter the lists are never filled, and the JSON carries an empty
            // PowerFeatureSettings array.
            return JsonConvert.SerializeObject(payload);
        }

        /// <summary>
        /// The driver's supported (or enabled) features of each plan on one power source.
        /// </summary>
        public static List<PowerPlanFeatures> GetPowerFeatures(EscapeCall escape, PowerCharge charge, bool enabled)
        {
            // The driver answer is a set of key/value pairs keyed by a (power source, plan) tuple,
            // and each pair becomes one PowerPlanFeatures. A null answer passes through ?. as a
            // null list.
            var features = enabled ? escape.GetEnabledFeatures(charge) : escape.GetSupportedFeatures(charge);
            return features?.Select(f => new PowerPlanFeatures { PowerCharge = f.Key.Item1, PowerPlanTypes = f.Key.Item2, Features = f.Value }).ToList();
        }

        /// <summary>
        /// At start the manufacturer's power customizations are applied again.
        /// </summary>
        public static string ReapplyPowerSettings(string adapterId)
        {
            // The answer is Success=true whatever the customization call did, unless that call
            // throws.
            PowerCustomization.DisablePSRInAC();
            return Result(true);
        }

        private static string SetFeature(bool enable, string powerPlan, PowerFeatureTypes feature)
        {
            return Change(powerPlan, (EscapeCallGen9 gen9, ref COM_ESC_POWER_CONSERVATION_ARGS args) =>
            {
                // The feature word built from an otherwise empty set, with just this feature on,
                // serves as the mask for the supported check.
                int bit = gen9.SetBitPowerFeatures(new PowerFeatures(), true, feature);
                if (enable && (args.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures & bit) == 0)
                {
                    return false;
                }
                // The enabled word is parsed into a feature set, only this feature is set or
                // cleared, and the set is encoded again. Other enabled features therefore keep
                // their state.
                var enabled = gen9.ParsePowerFeatures((int)args.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
                args.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = gen9.SetBitPowerFeatures(enabled, enable, feature);
                return true;
            });
        }

        /// <summary>
        /// Read-modify-write of the feature block of one power source and plan; fails when the
        /// read fails or the change is refused.
        /// </summary>
        private static string Change(string powerPlan, ChangeBlock change)
        {
            bool success = false;
            try
            {
                // A null powerPlan is read as an empty object, so PowerCharge and PowerPlanTypes
                // take their enum defaults. Deserialization errors land in the catch and give
                // Success=false.
                PowerPlanPayload plan = JsonConvert.DeserializeObject<PowerPlanPayload>(powerPlan ?? "{}");
                // ActiveScheme is replaced by the plan stored for this power source. A PowerCharge
                // that is not yet a key of _activePlan throws KeyNotFoundException, which is
                // caught below.
                PowerPlanTypes planType = plan.PowerPlanTypes == PowerPlanTypes.ActiveScheme ? _activePlan[plan.PowerCharge] : plan.PowerPlanTypes;
                bool dc = plan.PowerCharge == PowerCharge.batteryPower;
                // The block starts as a GET of the feature settings. The power source goes both
                // into the escape header and into the feature parameters.
                var args = new COM_ESC_POWER_CONSERVATION_ARGS();
                args.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
                args.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
                args.PwrSrcType = dc ? PWR_SRC_FLAG.PWR_DC : PWR_SRC_FLAG.PWR_AC;
                args.OpParameters.FeatureSettingsParam.PwrSrcType = dc ? PWRCONS_PWR_SRC.PWRCONS_PWR_DC : PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                // Only BEST_POWER_SAVINGS and DISBALE_POWER_SAVINGS map to their own driver plans.
                // Every other value, BETTER included, maps to the better-power-savings plan.
                args.OpParameters.FeatureSettingsParam.PowerPlan = planType == PowerPlanTypes.BEST_POWER_SAVINGS ? PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS
                    : planType == PowerPlanTypes.DISBALE_POWER_SAVINGS ? PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS : PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;
                // The interface must be the Gen9 type. A null interface, or any other type, leaves
                // success false without any escape call.
                EscapeCallGen9 gen9 = EscapeCall.GetEscapeInterface() as EscapeCallGen9;
                // The order matters: the ChangeBlock runs only on a block the driver has filled,
                // and SET follows only when the change was accepted.
                if (gen9 != null && gen9.GetPowerConservationData(ref args) == NativeMethods.NTStatus.Success && change(gen9, ref args))
                {
                    // The same, now edited, block goes back, with only OpType switched to SET.
                    args.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                    success = gen9.SetPowerConservationData(ref args) == NativeMethods.NTStatus.Success;
                }
            }
            catch (Exception e)
            {
                // Logs the message and inner exception. The method still returns a normal
                // Success=false string rather than throwing.
                LoggingServices.Instance.WriteLine<EscapeCallGen9>("CorePowerManager. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return Result(success);
        }

        /// <summary>
        /// Used by the single-escape setters. Gives false when no interface exists or when the call
        /// returns any status other than Success.
        /// </summary>
        private static bool Status(Func<EscapeCall, NativeMethods.NTStatus> call)
        {
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            return escape != null && call(escape) == NativeMethods.NTStatus.Success;
        }

        /// <summary>
        /// Every CorePowerManager answer has this one JSON shape, carrying only Success.
        /// </summary>
        private static string Result(bool success)
        {
            return JsonConvert.SerializeObject(new PowerResultPayload { Success = success });
        }
    }
}
