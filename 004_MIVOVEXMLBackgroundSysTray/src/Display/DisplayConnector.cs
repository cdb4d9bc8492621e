/*
 * Queries and sets per-display connector options through the driver's EscapeCall interface.
 * InitConnectorFeatures fills a ConnectorFeatures record with adaptive sync data, and for HDMI
 * displays also the connector options, keeping aspect ratio enabled only when 4:3 or 16:9 is
 * offered. Each setter builds a fresh ConnectorFeatures in which only the one option being changed
 * is marked Supported with its new value, and sends it with SetHDMIConectorInfo. Nothing is
 * cached, and errors are logged rather than thrown.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Display;
using IXROREL.CommonLibrary.Model.Bridge.Display;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Manages the connector settings for Adaptive Sync, Display Processing,
    /// Quantization Range etc
    /// </summary>
    public static class DisplayConnector
    {
        /// <summary>
        /// Gets the display features
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public static ConnectorFeatures InitConnectorFeatures(int displayID, DCVideoOutputTechnology displayType)
        {
            ConnectorFeatures connectorFeatures = new ConnectorFeatures();
            try
            {
                // Adaptive sync is queried for every display whatever its connector type. Its
                // status is not checked, so a failed query leaves those fields as the driver or
                // the defaults left them.
                GetAdaptiveSyncInfo(displayID, ref connectorFeatures.adaptiveSync);

                bool isHdmi = false;
                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();

                HDMIData result = HDMIData.False;
                // The driver reports whether the display is on HDMI, and the connector options are
                // only read when the answer is HDMIData.True.
                m_escInterface.GetDisplayHDMIInfo((uint)displayID, ref result);
                if (result == HDMIData.True)
                {
                    isHdmi = true;
                }

                if (isHdmi)
                {
                    // On a failed status the record keeps whatever GetHDMIInfo wrote, with no
                    // aspect ratio check applied.
                    NativeMethods.NTStatus status = GetHDMIInfo(displayID, ref connectorFeatures);
                    if (status == NativeMethods.NTStatus.Success)
                    {
                        if (connectorFeatures.aspectRatio.Supported)
                        {
                            bool isSupported = false;
                            // Aspect ratio stays supported if at least one of the two known ratios
                            // is offered. For example, a flag set with only other ratios turns the
                            // option off.
                            if (connectorFeatures.aspectRatio.SupportedRatios.HasFlag(AspectRatioFlags.HDMI_43))
                            {
                                isSupported = true;
                            }
                            if (connectorFeatures.aspectRatio.SupportedRatios.HasFlag(AspectRatioFlags.HDMI_169))
                            {
                                isSupported = true;
                            }

                            // The driver's support flag is replaced by the result of this check,
                            // so callers only see the option when a 4:3 or 16:9 ratio can be
                            // chosen.
                            connectorFeatures.aspectRatio.Supported = isSupported;
                            if (!isSupported)
                            {
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("InitConnectorFeatures: Conflicting Aspect Ratio Value.  Disable the option for now.");
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("InitConnectorFeatures. Exception:" + exc.Message + exc.InnerException?.ToString());
            }

            return connectorFeatures;
        }

        /// <summary>
        /// Gets the NTStatus for Adaptive Sync
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="adaptiveSync"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, ref AdaptiveSync adaptiveSync)
        {
            // Unsuccessful is the status returned if getting the interface or the escape call
            // throws.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                status = m_escInterface.GetAdaptiveSyncInfo(displayID, ref adaptiveSync);
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetAdaptiveSyncInfo. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
            return status;
        }

        /// <summary>
        /// Sets the Custom Display Processing value
        /// </summary>
        /// <param name="itContent"></param>
        public static NativeMethods.NTStatus SetDisplayProcessing(int displayID, ITContent itContent)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                ConnectorFeatures connector = new ConnectorFeatures();
                // Only display processing is marked Supported in this new record. Every other
                // option keeps the default of a new ConnectorFeatures.
                connector.displayProcessing.Supported = true;
                connector.displayProcessing.CurrentITContent = itContent;

                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                status = m_escInterface.SetHDMIConectorInfo(displayID, connector);
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDisplayProcessing. Exception:" + exc.Message + exc.InnerException?.ToString());
            }

            return status;
        }

        /// <summary>
        /// Sets the Quantization Range setting
        /// </summary>
        /// <param name="qRange"></param>
        public static NativeMethods.NTStatus SetQuantizationRange(int displayID, QRange qRange)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                ConnectorFeatures connector = new ConnectorFeatures();
                // Only the quantization range is flagged Supported and set. The other connector
                // options are left at their defaults in the record that is sent.
                connector.quantizationRange.Supported = true;
                connector.quantizationRange.CurrentQRange = qRange;

                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                status = m_escInterface.SetHDMIConectorInfo(displayID, connector);
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetQuantizationRange. Exception:" + exc.Message + exc.InnerException?.ToString());
            }

            return status;
        }

        /// <summary>
        /// Sets the Aspect Ratio Setting
        /// </summary>
        /// <param name="ratio">Aspect Ratio Flag</param>
        public static NativeMethods.NTStatus SetAspectRatio(int displayID, AspectRatioFlags ratio)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                ConnectorFeatures connector = new ConnectorFeatures();
                // Only the aspect ratio fields are set here, so a ratio the driver did not list
                // can still be passed through unchecked.
                connector.aspectRatio.Supported = true;
                connector.aspectRatio.CurrentRatio = ratio;

                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                status = m_escInterface.SetHDMIConectorInfo(displayID, connector);
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetAspectRatio. Exception:" + exc.Message + exc.InnerException?.ToString());
            }

            return status;
        }

        /// <summary>
        /// Gets the connector features for the selected display
        /// </summary>
        /// <param name="connector">Shall contain the output data </param>
        private static NativeMethods.NTStatus GetHDMIInfo(int displayID, ref ConnectorFeatures connector)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                // The driver fills the caller's record in place through the ref parameter. On an
                // exception the record is left as it was and Unsuccessful is returned.
                status = m_escInterface.GetHDMIConectorInfo(displayID, ref connector);
            }
            catch (System.Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHDMIInfo. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
            return status;
        }
    }
}
