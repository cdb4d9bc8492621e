/*
 * Builds a multi-line feature summary and writes it to the log at DEBUG. Most entries are fixed
 * Enabled or Disabled values. A Gen11+ block and a Gen12+ block are added only when the adapter
 * list taken from AllComponentInitializer has a matching GenCoreFamily. GetFeaturesLog stores that
 * list in _graphicsInfo before the private Gen checks read it, so those checks depend on that
 * order.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Startup
{
	public class LoggingStartup
	{
		/// <summary>
		/// Null until GetFeaturesLog first runs, and while null both Gen checks return false.
		/// </summary>
		List<GraphicsAdapterInfoPayload> _graphicsInfo;
		const string strEnabled = "Enabled";
		const string strDisabled = "Disabled";

		public async Task Invoke()
		{
			try
			{
				StringBuilder strFeatures = GetFeaturesLog();
				LoggingServices.Instance.WriteLine<LoggingStartup>(strFeatures.ToString(), LogLevel.DEBUG);
			}
			catch (Exception ex)
			{
				// Concatenating InnerException appends its ToString text, or nothing when it is
				// null.
				LoggingServices.Instance.WriteLine<LoggingStartup>("Invoke Logging Startup Failed. Exception: " + ex.Message + ex.InnerException, LogLevel.ERROR);
			}
		}

		public StringBuilder GetFeaturesLog()
		{
			// Refreshed on every call, so a changed adapter list shows up in the next summary.
			_graphicsInfo = AllComponentInitializer.Instance._allGraphicsAdapterInfo;
			StringBuilder strFeatures = new StringBuilder();
			strFeatures.AppendLine("\n----------------------------------------------Features--------------------------------------------------------");
			strFeatures.AppendLine("AlwaysShowAdapter: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("Async Compute: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("Bezel: " + (GetEnabledDisabledString(true)));
			strFeatures.AppendLine("CustomThemesEnabled: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("DSANotification: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("LightMode: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("Survey: " + (GetEnabledDisabledString(false)));
			strFeatures.AppendLine("UseBetaSurvey: " + (GetEnabledDisabledString(false)));
			// The Gen11+ block is appended first, so when both apply the Gen12+ lines follow it.
			GetGen11Features(strFeatures);
			GetGen12Features(strFeatures);
			strFeatures.AppendLine("--------------------------------------------------------------------------------------------------------------");

			return strFeatures;
		}

		/// <summary>
		/// Maps true to "Enabled" and false to "Disabled"; for example, the Bezel line prints
		/// "Bezel: Enabled".
		/// </summary>
		private string GetEnabledDisabledString(bool state)
		{
			if(state == false)
			{
				return strDisabled;
			}
			return strEnabled;
		}

		private void GetGen11Features(StringBuilder strLogFeatures)
		{
			if (GetGen11Plus())
			{
				strLogFeatures.AppendLine("-------------------------------------------------Gen11+-------------------------------------------------------");
				strLogFeatures.AppendLine("Gen11 Collage: " + (GetEnabledDisabledString(true)));
				strLogFeatures.AppendLine("IGT: " + (GetEnabledDisabledString(false)));
			}
		}

		private void GetGen12Features(StringBuilder strLogFeatures)
		{
			if (GetGen12Plus())
			{
				strLogFeatures.AppendLine("-------------------------------------------------Gen12+-------------------------------------------------------");
				strLogFeatures.AppendLine("CFPS: " + (GetEnabledDisabledString(true)));
				strLogFeatures.AppendLine("ISF: " + (GetEnabledDisabledString(true)));
				strLogFeatures.AppendLine("ISF (Backend): " + (GetEnabledDisabledString(true)));
			}
		}

		private bool GetGen12Plus()
		{
			// Both checks use >=, so a GEN11 adapter alone shows only the Gen11+ section.
			return _graphicsInfo?.Any(x => x.GenCoreFamily >= GenCore.GEN12) == true;
		}

		private bool GetGen11Plus()
		{
			// A null list gives null from the ?. chain, and comparing with true turns that into
			// false; an empty list also gives false.
			return _graphicsInfo?.Any(x => x.GenCoreFamily >= GenCore.GEN11) == true;
		}
	}
}
