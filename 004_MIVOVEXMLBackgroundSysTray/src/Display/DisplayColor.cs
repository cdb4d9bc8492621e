/*
 * Keeps one colour record per display in the static _colorData list and passes each change on to
 * the graphics driver through EscapeCall. A record is created by GetDisplayColorFeatures: it reads
 * the driver's feature flags and current YCbCr, colour accuracy and LACE state, starts brightness
 * at 0, contrast at 50 and gamma at 100, and caches the record. The setters find the cached record
 * by the numeric id from DisplayManager.IsDisplayIDValid and update it. Brightness and contrast
 * are first turned into a 256-entry per-channel gamma ramp by CalculateGammaRamp and then sent.
 * The setters only reach the driver for displays that were loaded first, so
 * GetDisplayColorFeatures or InitDisplayColorFeatures must run before any setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Display;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using MIVOVEX.ML.BackgroundSysTray.Display;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Class to manage and save display functionality
    /// </summary>
    public static class DisplayColor
    {
        /// <summary>
        /// Contains display color data
        /// </summary>
        static List<DisplayColorData> _colorData = new List<DisplayColorData>();

        // GammaRamp
        /// <summary>
        /// Max value in the Gamma Ramp LUT
        /// </summary>
        public const uint MAX_GAMMA_RAMP_VALUE = 0xFFFF;

        /// <summary>
        /// Main Display's Gamma value
        /// </summary>
        public static Int64 MAIN_GAMMA_DEFAULT
        {
            get;
            private set;
        }

        /// <summary>
        /// Generates default legacy Gamma Ramp LUT matching to Windows defaults
        /// </summary>
        /// <param name="gammaBuffer"></param>
        public static void GenerateDefaultGammaRamp(ref MIVOVEX_Gamma gammaBuffer)
        {
            Int32 n;
            double gammaModifier, gammaCorrection, rGamma, rGammaModifier, rBrightness;
            double currentGammaInput;
            UInt32 gammaBaseInput, gammaTargetValue;
            Int32 val = 0;
            // The inputs are fixed at the neutral values that GetDisplayColorFeatures stores:
            // brightness 0, contrast 50 and gamma 100.
            Int32 brightness = 0;
            Int32 contrast = 50;
            Int32 gamma = 100;

            try
            {
                double r;
                int contrastOffset;

                rGamma = gamma;
                // A gamma of 0 would make the exponent 100 / rGamma divide by zero, so it is
                // forced to 1.
                if (rGamma.Equals(0))
                {
                    rGamma = 1;//Max error check
                }
                // The exponent is 100 / gamma, so gamma 100 gives 1 (a straight line) and gamma
                // 200 gives 0.5, which lifts the midtones.
                rGammaModifier = (100 / rGamma);

                // rBrightness is added as a flat offset to every input step.
                rBrightness = brightness;
                r = contrast;

                // For now, handling only linear calculations. logarithmic don't provide noticeable difference
                contrastOffset = (int)r - 50;
                // Contrast scales the input linearly. At 50 the slope is 1. Below 50 it falls to 0
                // at contrast 0 (25 gives 0.5). Above 50 it rises to 5 at contrast 100 (75 gives
                // 3).
                if (contrastOffset == 0)
                {
                    gammaModifier = 1;
                }
                else if(contrastOffset < 0)
                {
                    gammaModifier = 1 - (Math.Abs(contrastOffset) / 50f);
                }
                else
                {
                    gammaModifier = 1 + (4 * (((int)r - 50) / 50.0));
                }

                //Algorithm source courtesy of D3DKMD team, individual driver might natively apply gamma with different formula.
                for (n = 0; n < 256; n++)
                {
                    // Modify input with added Brightness & Contrast
                    gammaBaseInput = (UInt32)(n * gammaModifier + rBrightness);

                    // Normalises the adjusted input to the 0..1 range so that the power function
                    // keeps 0 at 0 and 1 at 1.
                    currentGammaInput = (double)gammaBaseInput / 255.0;

                    gammaCorrection = Math.Pow(currentGammaInput, rGammaModifier);

                    // At n = 0 the normalised input is 0. Dividing by it would give NaN, so the
                    // divisor becomes 1, and the correction, already 0 from Pow, stays 0.
                    if (currentGammaInput.Equals(0))
                    {
                        currentGammaInput = 1;//Max error check

                    }
                    // base * x^e / x with x = base / 255 reduces to 255 * x^e. With the fixed
                    // inputs e is 1, so the target equals n.
                    gammaCorrection = gammaCorrection / currentGammaInput;

                    gammaTargetValue = (UInt32)((double)gammaBaseInput * gammaCorrection);

                    //Cap between 0 and 255
                    if (gammaTargetValue < 0)
                    {
                        gammaTargetValue = 0;
                    }
                    else if (gammaTargetValue > 255)
                    {
                        gammaTargetValue = 255;
                    }

                    //Fill gamma ramp channels
                    for (val = 0; val < 3; val++)
                    {
                        if (val == 0)
                        {
                            // The shift by 8 moves the 0..255 value into the 16-bit ramp range.
                            // With the neutral inputs n = 128 becomes 32768 and n = 255 becomes
                            // 65280, the same value as the high byte shifted.
                            gammaBuffer.Red[n] = gammaTargetValue;
                            gammaBuffer.Red[n] = gammaBuffer.Red[n] << 8;
                        }
                        else if (val == 1)
                        {
                            gammaBuffer.Green[n] = gammaTargetValue;
                            gammaBuffer.Green[n] = gammaBuffer.Green[n] << 8;
                        }
                        else
                        {
                            gammaBuffer.Blue[n] = gammaTargetValue;
                            gammaBuffer.Blue[n] = gammaBuffer.Blue[n] << 8;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // On an exception the error is logged and the buffer keeps whatever entries were
                // already written.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GenerateDefaultGammaRamp. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Calculates THE gamma ramp LUT matching to brightness, contrast, gamma lrvTarget
        /// As per msdn.microsoft.com/en-us/library/windows/hardware/ff568695%28v=vs.85%29.aspx
        /// </summary>
        /// <param name="gammaBuffer"></param>
        /// <param name="desktopGamma"></param>
        public static void CalculateGammaRamp(ref MIVOVEX_Gamma gammaBuffer, DisplayColorData desktopGamma)
        {
            // Each of the three channels is built from its own gamma, brightness and contrast in
            // the stored DisplayColorData, so the channels can differ.
            try
            {
                //Source: http://msdn.microsoft.com/en-us/library/windows/hardware/ff568695%28v=vs.85%29.aspx
                for (Colors curColor = Colors.RED; curColor <= Colors.BLUE; curColor++)
                {
                    Int64 lrvGamma;
                    double gammaModifier, Brightness, Contrast, Temp;
                    double rGamma, rGammaModifier, rBrightness, rContrast;
                    double curGammaInput, gammaCorrection;

                    switch (curColor)
                    {
                        case Colors.RED:
                            lrvGamma = desktopGamma.Gamma.lRed;
                            Brightness = desktopGamma.Brightness.lRed;
                            Contrast = desktopGamma.Contrast.lRed;
                            break;
                        case Colors.GREEN:
                            lrvGamma = desktopGamma.Gamma.lGreen;
                            Brightness = desktopGamma.Brightness.lGreen;
                            Contrast = desktopGamma.Contrast.lGreen;
                            break;
                        case Colors.BLUE:
                            lrvGamma = desktopGamma.Gamma.lBlue;
                            Brightness = desktopGamma.Brightness.lBlue;
                            Contrast = desktopGamma.Contrast.lBlue;
                            break;
                        default:
                            lrvGamma = 1;
                            Brightness = 0;
                            Contrast = 0;
                            break;
                    }

                    //Max error check(gamma of 0 ?)
                    if (lrvGamma.Equals(0))
                    {
                        // A stored gamma of 0 is treated as 1 so that 100 / rGamma cannot divide
                        // by zero. That gives an exponent of 100.
                        lrvGamma = 1;
                    }

                    // The exponent is 100 / gamma. For example, gamma 200 gives 0.5, and input 64
                    // maps to 255 * sqrt(64 / 255), about 127.75, before scaling.
                    rGamma = lrvGamma;

                    //Corrected according to msdn(for display driver actual implementation)
                    rGammaModifier = (100 / rGamma);

                    rBrightness = Brightness;

                    rContrast = Contrast;

                    // Contrast is truncated to an integer and centred on 50. The "<= 0" branch
                    // includes 50, which gives a slope of exactly 1, and contrast 0 gives a slope
                    // of 0.
                    Temp = (int)rContrast - 50;
                    if (Temp <= 0)
                    {
                        //Corrected according to msdn(for display driver actual implementation)
                        gammaModifier = 1 - (Math.Abs(Temp) / (double)50);
                    }
                    else
                    {
                        // Above 50 the slope rises linearly to 5 at contrast 100. For example,
                        // contrast 75 gives 1 + 100 / 50 = 3, so input 100 becomes 300, scales to
                        // 76800 and is capped at 65535.
                        gammaModifier = 1 + ((4 * Temp) / 50);
                    }

                    //Algorithm source courtesy of D3DKMD team, individual driver might natively apply gamma with different formula.
                    for (Int32 i = 0; i < 256; i++)
                    {
                        //Modify input with added Brightness & Contrast
                        curGammaInput = i * gammaModifier + rBrightness;

                        //Divide by 255 as per msdn
                        curGammaInput = 255.0 * Math.Pow(curGammaInput / 255, rGammaModifier);

                        //multiply by 256 as per msdn
                        curGammaInput *= 256.0;
                        //Round operations as per msdn
                        curGammaInput += 0.5;

                        //Cap values between 0 & 65535 as per msdn
                        if (curGammaInput > MAX_GAMMA_RAMP_VALUE)
                        {
                            // Large contrast or brightness can push the value past the 16-bit
                            // range, so it is capped. Negative brightness can push it below 0, so
                            // that is clamped too.
                            curGammaInput = MAX_GAMMA_RAMP_VALUE;
                        }
                        if (curGammaInput < 0)
                        {
                            curGammaInput = 0;
                        }

                        // The cast truncates, and because 0.5 was added just before, this rounds
                        // to the nearest value. With neutral settings input 128 gives 128 * 256 +
                        // 0.5 = 32768.5, which becomes 32768.
                        gammaCorrection = (Int64)curGammaInput;

                        switch (curColor)
                        {
                            case Colors.RED:
                                // The value already lies within 0..65535, so the UInt16 cast keeps
                                // it unchanged before it is stored in the channel entry.
                                gammaBuffer.Red[i] = (UInt16)gammaCorrection;
                                break;
                            case Colors.GREEN:
                                gammaBuffer.Green[i] = (UInt16)gammaCorrection;
                                break;
                            case Colors.BLUE:
                                gammaBuffer.Blue[i] = (UInt16)gammaCorrection;
                                break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The error is logged and the buffer keeps the channels and entries filled before
                // the failure.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("CalculateGammaRamp. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Gets Display Color Properties for the provided display
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public static DisplayColorFeatureData InitDisplayColorFeatures(int displayID, DCVideoOutputTechnology monitorType, bool overwrite)
        {
            // Passing overwrite as true discards the cached record and reads a fresh one from the
            // driver.
            DisplayColorData displayColorData = GetDisplayColorFeatures(displayID, overwrite);
            DisplayColorFeatures colorData = displayColorData.ColorFeatures;

            DisplayColorFeatureData bridgeColorData = new DisplayColorFeatureData();
            // The bridge flags start at the defaults of a new DisplayColorFeatureData and are only
            // switched on when the driver reports support.
            if (colorData.HueSaturationSupported)
            {
                bridgeColorData.HueSaturationSupported = true;
            }

            if (colorData.YCbCrSupport)
            {
                bridgeColorData.YCbCrSupport = true;
            }

            if (colorData.YCbCrEnablePreference)
            {
                bridgeColorData.YCbCrEnablePreference = true;
            }

            if (colorData.NarrowGamutSupported)
            {
                // The driver's narrow gamut support is exposed to callers as colour accuracy
                // support.
                bridgeColorData.ColorAccuracySupported = true;
            }

            if (colorData.DisplayLACESupported)
            {
                // LACE is only reported as supported, and its value only copied, when the display
                // is internal. For any other output type it stays at the default even if the
                // driver supports it.
                if (monitorType == DCVideoOutputTechnology.Internal)
                {
                    bridgeColorData.LACESupported = true;
                    bridgeColorData.LACEValue = displayColorData.LACEValue;
                }
            }

            return bridgeColorData;
        }

        /// <summary>
        /// Retrieves color features for this display
        /// </summary>
        /// <param name="displayUID">Display UID</param>
        /// <param name="overwrite">Overwrite existing data from database</param>
        /// <returns>Display Color Features</returns>
        public static DisplayColorData GetDisplayColorFeatures(int displayUID, bool overwrite = false)
        {
            // If no cached entry is found and the driver read throws, this new record is returned
            // partly filled and is not added to the cache.
            DisplayColorData retValue = new DisplayColorData();
            bool dataExists = false;
            try
            {
                foreach (DisplayColorData colorData in _colorData)
                {
                    if (colorData.DisplayID == displayUID)
                    {
                        // With overwrite, the stale entry is removed so that a fresh one is read
                        // and cached below. The break right after the removal stops the foreach
                        // from advancing over the changed list, which would throw.
                        if (overwrite)
                        {
                            // Will refresh the data to the latest
                            _colorData.Remove(colorData);
                        }
                        else
                        {
                            dataExists = true;
                            retValue = colorData;
                        }
                        break;
                    }
                }

                if (dataExists == false)
                {
                    // No usable cache entry exists, so the feature flags and the current YCbCr,
                    // colour accuracy and LACE state are read live from the driver for this
                    // display.
                    EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                    retValue.DisplayID = displayUID;
                    retValue.ColorFeatures = m_escInterface.GetDisplayColorsFeatures(displayUID);
                    // The starting values match the neutral inputs of GenerateDefaultGammaRamp:
                    // brightness 0, contrast 50, gamma 100, with hue and saturation at 0.
                    retValue.Brightness.lRed = retValue.Brightness.lGreen = retValue.Brightness.lBlue = 0;
                    retValue.Contrast.lRed = retValue.Contrast.lGreen = retValue.Contrast.lBlue = 50;
                    retValue.Gamma.lRed = retValue.Gamma.lGreen = retValue.Gamma.lBlue = 100;
                    retValue.Saturation = 0.0f;
                    retValue.Hue = 0.0f;
                    retValue.YCbCrValue = m_escInterface.GetYCbCr(displayUID);
                    retValue.ColorAccuracyValue = m_escInterface.GetColorAccuracyValue(displayUID);
                    retValue.ColorFeatures.DisplayLACESupported = m_escInterface.IsLaceSupported();
                    retValue.LACEValue = m_escInterface.GetLace();

                    // The new record is cached, so later setters for this display can find it by
                    // DisplayID.
                    _colorData.Add(retValue);
                }

            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayColorFeatures. Exception:" + exc.Message + exc.InnerException?.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Gets LACE Value
        /// </summary>
        /// <returns></returns>
        public static bool GetLaceValue()
        {
            try
            {
                // The value is read from the driver each time, not from the cached record, and
                // false is returned if the call throws.
                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                return m_escInterface.GetLace();
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetLaceValue. Exception:" + exc.Message + exc.InnerException?.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets the Brightness Contrast values
        /// </summary>
        /// <param name="displayUID">Display UID</param>
        /// <param name="brightness">Brightness Values</param>
        /// <param name="contrast">Contrast Values</param>
        public static void SetBrightnessContrast(string displayUID, DisplayColorElements brightness, DisplayColorElements contrast)
        {
            try
            {
                // A result of -1 marks an unknown display id, and the call then does nothing.
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if (id != DisplayManager.InvalidDisplayID)
                {
                    // Make a duplicate so we can remove and modify the desired value without breaking the Enumerator
                    DisplayColorData[] colorData = _colorData.ToArray();
                    // Only a display that already has a cached record is updated and sent to the
                    // driver. If no record matches, the list is only rebuilt with the same
                    // entries.
                    for (int curDisplay = 0; curDisplay < colorData.Length; curDisplay++)
                    {
                        if (colorData[curDisplay].DisplayID == id)
                        {
                            colorData[curDisplay].Brightness = brightness;
                            colorData[curDisplay].Contrast = contrast;
                            // When LoadDefault is set, the ramp buffer is first filled with the
                            // default ramp and given 256 valid entries. It is then recomputed from
                            // the stored brightness, contrast and gamma before being sent.
                            if (colorData[curDisplay].ColorFeatures.GammaData.LoadDefault)
                            {
                                GenerateDefaultGammaRamp(ref colorData[curDisplay].ColorFeatures.GammaData);
                                // All 256 ramp entries per channel are marked valid, the count
                                // that both ramp builders fill.
                                colorData[curDisplay].ColorFeatures.GammaData.usValidEntries = 256;
                                CalculateGammaRamp(
                                    ref colorData[curDisplay].ColorFeatures.GammaData,
                                    colorData[curDisplay]);
                                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                                m_escInterface.SetBrightnessContrast(colorData[curDisplay]);
                                // Clearing the flag means later calls for this display skip the
                                // default step and only recompute the ramp.
                                colorData[curDisplay].ColorFeatures.GammaData.LoadDefault = false;
                            }
                            else
                            {
                                // Calculate GammaRamp & send to Escape Call
                                CalculateGammaRamp(
                                    ref colorData[curDisplay].ColorFeatures.GammaData,
                                    colorData[curDisplay]);

                                EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                                m_escInterface.SetBrightnessContrast(colorData[curDisplay]);
                            }

                            break;
                        }
                    }

                    // Copy the modified values back to master list
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception exc)
            {
                // The error is logged. Any record already changed in the array is not copied back
                // if the failure happened before the list was rebuilt.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetBrightnessContrast. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Sets the Hue Saturation values
        /// </summary>
        /// <param name="hue">Hue Value</param>
        /// <param name="saturation">Saturation Value</param>
        public static void SetHueSaturation(string displayUID, float hue, float saturation)
        {
            try
            {
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if(id != DisplayManager.InvalidDisplayID)
                {
                    // Make a duplicate so we can remove and modify the desired value without breaking the Enumerator
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int curDisplay = 0; curDisplay < colorData.Length; curDisplay++)
                    {
                        if (colorData[curDisplay].DisplayID == id)
                        {
                            // Hue and saturation are stored in the cached record first, because
                            // the driver call reads them from the record passed to it.
                            colorData[curDisplay].Hue = hue;
                            colorData[curDisplay].Saturation = saturation;

                            EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                            m_escInterface.SetHueSaturation(colorData[curDisplay]);
                            break;
                        }
                    }

                    // Copy the modified values back to master list
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetHueSaturation. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Sets hue and saturation together with the gamut expansion level: on a wide gamut display
        /// the driver's wide gamut matrix and expansion table, otherwise the hue and saturation matrix.
        /// </summary>
        public static void SetHueSaturationColorGamut(string displayUID, float hue, float saturation, int gamutExpansionLevel)
        {
            try
            {
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                DisplayColorData[] colorData = _colorData.ToArray();
                for (int curDisplay = 0; id != DisplayManager.InvalidDisplayID && curDisplay < colorData.Length; curDisplay++)
                {
                    if (colorData[curDisplay].DisplayID == id)
                    {
                        colorData[curDisplay].Hue = hue;
                        colorData[curDisplay].Saturation = saturation;
                        EscapeCall.GetEscapeInterface().SetHueSaturationWG(colorData[curDisplay], hue, saturation, gamutExpansionLevel);
                        break;
                    }
                }
                _colorData = colorData.ToList();
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetHueSaturationColorGamut. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Gets YCbCr Value
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static bool GetYCbCr(string displayUID)
        {
            try
            {
                // Unlike the setters, this needs no cached record; it queries the driver directly
                // by id and returns false for an unknown id or an error.
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if (id != DisplayManager.InvalidDisplayID)
                {
                    EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                    return m_escInterface.GetYCbCr(id);
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetYCbCr. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
            return false;
        }

        /// <summary>
        /// Sets the YCbCr Value
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="value"></param>
        public static void SetYCbCr(string displayUID, bool value)
        {
            try
            {
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if (id != DisplayManager.InvalidDisplayID)
                {
                    // Make a duplicate so we can remove and modify the desired value without breaking the Enumerator
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int curDisplay = 0; curDisplay < colorData.Length; curDisplay++)
                    {
                        if (colorData[curDisplay].DisplayID == id)
                        {
                            // The value is written into the record before the call, because
                            // SetYCbCr sends the record and not the bare flag.
                            colorData[curDisplay].YCbCrValue = value;

                            EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                            m_escInterface.SetYCbCr(colorData[curDisplay]);
                            break;
                        }
                    }

                    // Copy the modified values back to master list
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetYCbCr. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Gets Color Accuracy Value
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static bool GetColorAccuracy(string displayUID)
        {
            try
            {
                // Reads the live driver value by id without touching the cache, and returns false
                // for an unknown id or on an exception.
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if (id != DisplayManager.InvalidDisplayID)
                {
                    EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                    return m_escInterface.GetColorAccuracyValue(id);
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetColorAccuracy. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
            return false;
        }

        /// <summary>
        /// Sets Color Accuracy Value
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="value"></param>
        public static void SetColorAccuracy(string displayUID, bool value)
        {
            try
            {
                int id = DisplayManager.IsDisplayIDValid(displayUID);
                if (id != DisplayManager.InvalidDisplayID)
                {
                    // Make a duplicate so we can remove and modify the desired value without breaking the Enumerator
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int curDisplay = 0; curDisplay < colorData.Length; curDisplay++)
                    {
                        if (colorData[curDisplay].DisplayID == id)
                        {
                            // The record is updated before it is sent, so the cache and the driver
                            // agree unless the escape call throws.
                            colorData[curDisplay].ColorAccuracyValue = value;

                            EscapeCall m_escInterface = EscapeCall.GetEscapeInterface();
                            m_escInterface.SetColorAccuracyValue(colorData[curDisplay]);
                            break;
                        }
                    }

                    // Copy the modified values back to master list
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetColorAccuracy. Exception:" + exc.Message + exc.InnerException?.ToString());
            }
        }
    }
}
