/*
 * Checks whether pixel scaling is active on any graphics adapter and, if so, shows a tray
 * notification, preferring a localized message over the default text.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using global::IXROREL.CommonLibrary.Logging;
    using global::IXROREL.CommonLibrary.Model.Bridge.Display;
    using global::IXROREL.CommonLibrary.Model.Display;
    using PellaRel.ZALSAREL.CoreLibrary.Display;
    using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;

    using Newtonsoft.Json;
   

    public static class PixelScaling
    {
        static string _defaultNotificationString = "DISABLE_PIXEL_DURING_NORMAL_OPERATION";
        private static string _localizedNotificationString;

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its failures, so every
        /// exception is caught and logged inside.
        /// </summary>
        public static async void PixelScalingEnabledNotification()
        {
            try
            {
                PixelScalingData pixelScalingData = new PixelScalingData();
                // Starting from Disabled means that a machine with no adapters produces no
                // notification.
                pixelScalingData.ScalingMode = PixelScalingMode.Disabled;
                EscapeCall escapeCall = new EscapeCall();
                List<PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload> graphicsAdapterPayloads = escapeCall.GetGraphicsAdapters(false);
                foreach (PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload adapterInfo in graphicsAdapterPayloads)
                {
                    string scalingMode = new PellaRel.ZALSAREL.CoreLibrary.Display.PixelScaling().GetPixelScaling(adapterInfo.AdapterID);
                    pixelScalingData = JsonConvert.DeserializeObject<PixelScalingData>(scalingMode);
                    // The scan stops at the first adapter whose mode is not Disabled; if every
                    // adapter is disabled, the last adapter's data remains and no popup is shown.
                    if (pixelScalingData.ScalingMode != PixelScalingMode.Disabled)
                        break;
                }
                
                if (pixelScalingData.ScalingMode != PixelScalingMode.Disabled)
                {
                    // The localized text is used only when it is non-empty; otherwise the built-in
                    // default string is shown with the same flags.
                    if (!string.IsNullOrEmpty(_localizedNotificationString))
                    {
                        await SystrayAppContext.Instance.PopupMIVOVEXNotification(_localizedNotificationString, true, false);
                    }
                    else
                    {
                        await SystrayAppContext.Instance.PopupMIVOVEXNotification(_defaultNotificationString, true, false);
                    }                  
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"PixelScalingEnabledNotification. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);               
            }
        }

    }
}
