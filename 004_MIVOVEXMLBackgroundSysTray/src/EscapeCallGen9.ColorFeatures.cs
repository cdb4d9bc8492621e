/*
 * Reads and writes a display's colour settings through driver escape structures: gamma ramps, hue
 * and saturation matrices, colour space preference, and wide or narrow gamut matrices with their
 * gamut expansion lookup tables. GetDisplayColorsFeatures probes each feature and fills a
 * DisplayColorFeatures record. It also stores the hue and saturation coefficients it reads in
 * _HueSaturationCSC, which SetHueSaturationWG later combines with the wide gamut matrix, so the
 * probe must run first. The wide gamut setters always fetch the current matrix, clear the lookup
 * table, optionally fill it for a gamut expansion level, and then send the matrix back.
 */
using System;
using System.Linq;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Display;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public partial class EscapeCallGen9 : EscapeCall
    {
        /// <summary>
        /// Builds the wide gamut colour conversion matrices from the chromaticity points the driver
        /// reported in CSCArgs and writes them into four nine-value slots of flCSCCoefecients. If
        /// any red, green or blue coordinate is not positive, it logs an error and leaves the
        /// coefficients unchanged.
        /// </summary>
        private void CalculateCSCCoeffs(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            int num1 = 2;
            float[,] Mt1 = new float[num1+1, num1 + 1];
            float[,] Mt2 = new float[num1 + 1, num1 + 1];
            float[,] Mt3 = new float[num1 + 1, num1 + 1];
            float[,] Mt4 = new float[num1 + 1, num1 + 1];
            float[,] Mt5 = new float[num1 + 1, num1 + 1];
            EscapeCallGen9.COORDINATE red = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE green = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE blue = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE white = new EscapeCallGen9.COORDINATE();

            // Each primary and the white point is taken from its x and y fields scaled by 1024,
            // with the stored value divided by 1024.
            this.Fill_coordinate(ref red, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / 1024f, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref green, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / 1024f, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref blue, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / 1024f, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref white, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / 1024f, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / 1024f);
            // Only the three primaries are checked. The white point is passed on unchecked, so an
            // all-zero white point still reaches the transformation step.
            if (red.x <= 0.0 || red.y <= 0.0 || (green.x <= 0.0 || green.y <= 0.0) || (blue.x <= 0.0 || blue.y <= 0.0))
            {

                LoggingServices.Instance.WriteLine<SystrayAppContext>("CalculateCSCCoeffs. Color is all 0.", LogLevel.Error);
                return;
            }
            // Mt2 holds the panel's RGB-to-XYZ result used below. Mt1 is filled by the call but
            // not read again in this method.
            this.ComputeRGB_XYZTransformation(red, green, blue, white, Mt1, Mt2);
            this.matrixmult_3x3(Mt2, this.XYZ_709SOURCEGAMUT, ref Mt3);

            // The same gamut matrix goes into the slots at offsets 9 and 0. The later slots hold
            // it combined with the BT.709 YUV conversion (offset 27) and the BT.601 YUV conversion
            // (offset 18).
            int startIndex1 = 9;
            Buffer.BlockCopy(Mt3, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, startIndex1 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            int startIndex2 = 0;
            Buffer.BlockCopy(Mt3, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, startIndex2 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            this.matrixmult_3x3(Mt3, this.YUV_To_RGB_709, ref Mt4);
            int startIndex3 = 27;
            Buffer.BlockCopy(Mt4, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, startIndex3 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            this.matrixmult_3x3(Mt3, this.YUV_To_RGB_601, ref Mt5);
            int startIndex4 = 18;
            Buffer.BlockCopy(Mt5, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, startIndex4 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
        }

        /// <summary>
        /// Works like CalculateCSCCoeffs, but folds the current hue and saturation matrix into the
        /// gamut matrix before filling the four coefficient slots. At gamut expansion level 5 it
        /// uses the hue and saturation matrix on its own. It returns early, writing nothing, when
        /// any primary coordinate is not positive.
        /// </summary>
        private void CalculateCSCCoeffsEx(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WGArgs, EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HueSaturationArgs, int GamutExpansionLevel)
        {

            UInt32 num1 = 2U;
            float[,] Mt1 = new float[num1 + 1U, num1 + 1U];
            float[,] Mt2 = new float[num1 + 1U, num1 + 1U];
            float[,] Mt3 = new float[num1 + 1U, num1 + 1U];
            float[,] Mt4 = new float[num1 + 1U, num1 + 1U];
            float[,] Mt5 = new float[num1 + 1U, num1 + 1U];
            float[,] Mt6 = new float[num1 + 1U, num1 + 1U];
            EscapeCallGen9.COORDINATE red = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE green = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE blue = new EscapeCallGen9.COORDINATE();
            EscapeCallGen9.COORDINATE white = new EscapeCallGen9.COORDINATE();

            this.Fill_coordinate(ref red, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / 1024f, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref green, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / 1024f, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref blue, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / 1024f, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / 1024f);
            this.Fill_coordinate(ref white, WGArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / 1024f, WGArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / 1024f);
            if (red.x <= 0.0 || red.y <= 0.0 || (green.x <= 0.0 || green.y <= 0.0) || (blue.x <= 0.0 || blue.y <= 0)) {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("CalculateCSCCoeffsEx. Color is all 0.", LogLevel.Error);
                return;
            }
            this.ComputeRGB_XYZTransformation(red, green, blue, white, Mt1, Mt2);
            this.matrixmult_3x3(Mt2, this.XYZ_709SOURCEGAMUT, ref Mt3);
            float[,] Mt1_1 = new float[3, 3];
            // Mt1_1 takes the hue and saturation coefficients held in HueSaturationArgs. In
            // practice this is _HueSaturationCSC as last read by GetDisplayColorsFeatures.
            Buffer.BlockCopy(HueSaturationArgs.stConfigParams.flCSCCoefecients, 0, Mt1_1, 0, EscapeCallGen9.MAXCustomWGMatrixArraySize);
            // Level 5 fills the whole lookup table with 32 in FillLUTCoeffs. Here it also drops
            // the panel gamut matrix, so the driver applies only hue and saturation.
            if (GamutExpansionLevel != 5)
            {
                this.matrixmult_3x3(Mt1_1, Mt3, ref Mt4);
            }
            else {
                Buffer.BlockCopy(Mt1_1, 0, Mt4, 0, EscapeCallGen9.MAXCustomWGMatrixArraySize);
            }

            int startIndex1 = 9;
            Buffer.BlockCopy(Mt4, 0, WGArgs.stCustomWGParams.flCSCCoefecients, startIndex1 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            int startIndex2 = 0;
            Buffer.BlockCopy(Mt4, 0, WGArgs.stCustomWGParams.flCSCCoefecients, startIndex2 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            // The YUV variants are derived from the combined matrix, so hue and saturation apply
            // equally to RGB and YUV sources.
            this.matrixmult_3x3(Mt4, this.YUV_To_RGB_709, ref Mt5);
            int startIndex3 = 27;
            Buffer.BlockCopy(Mt5, 0, WGArgs.stCustomWGParams.flCSCCoefecients, startIndex3 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
            this.matrixmult_3x3(Mt4, this.YUV_To_RGB_601, ref Mt6);
            int startIndex4 = 18;
            Buffer.BlockCopy(Mt6, 0, WGArgs.stCustomWGParams.flCSCCoefecients, startIndex4 * sizeof(float), EscapeCallGen9.MAXCustomWGMatrixArraySize);
        }

        /// <summary>
        /// Zeroes the first 17 gamut expansion lookup entries. Callers run this before
        /// FillLUTCoeffs, because the levels below 5 leave some entries untouched and those must
        /// not keep stale values.
        /// </summary>
        private void ClearLUTCoeffs(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            for (int index = 0; index < 17; ++index)
                CSCArgs.stCustomWGParams.flGELUTCoefficients[index] = 0.0f;
        }

        /// <summary>
        /// Lowers every lookup entry by an amount set by the larger of the hue offset and the
        /// saturation magnitude, never going below zero. For example, hue 270 folds to 90 and gives
        /// 0.5; saturation -20 gives 0.2; the maximum, 0.5, times 32 is 16. An entry of 32 then
        /// becomes 16 and an entry of 9.6 is clamped to 0.
        /// </summary>
        private void ChangeWeights(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, float fHue, float fSaturation)
        {
            double foldedHue = Convert.ToDouble(fHue);
            // Folding at 180 measures hue as its distance from 0 in either direction. For example,
            // 350 and 10 both become 10.
            if ((double)fHue >= 180.0)
                foldedHue = 360.0 - foldedHue;
            double hueWeight = foldedHue / 180.0;
            double satWeight = Math.Abs(Convert.ToDouble(fSaturation)) / 100.0;
            double maxWeight = Math.Max(hueWeight, satWeight);

            // 32 is the largest value FillLUTCoeffs writes. A hue of 180 or a saturation of ±100
            // therefore brings every filled entry to 0.
            double reduction = maxWeight * 32.0;
            for (int i = 0; i < 17; ++i)
            {
                float reducedEntry = CSCArgs.stCustomWGParams.flGELUTCoefficients[i] - (float)reduction;
                // The clamp keeps entries non-negative when the reduction is larger than the
                // entry.
                if ((double)reducedEntry < 0.0)
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 0.0f;
                }
                else
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = reducedEntry;
                }
            }

        }

        /// <summary>
        /// Writes the gamut expansion lookup table for levels 2 to 5 and then marks CSCArgs as a
        /// set request for the custom gamut lookup matrix on displayID, with expansion enabled.
        /// Level 1 changes no entries. Any other level is logged as an error, and the header fields
        /// are still written.
        /// </summary>
        private void FillLUTCoeffs(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, int gamutExpansionLevel, bool bflag)
        {
            switch (gamutExpansionLevel)
            {
                // Level 2 ramps indices 6 to 15 in steps of 3.2 up to 32, then sets index 16 to
                // 32. Indices 0 to 5 keep their earlier values, which are zero after
                // ClearLUTCoeffs.
                case 2:
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 3.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 6.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 9.6f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 12.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xA] = 16f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xB] = 19.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xC] = 22.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xD] = 25.6f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xE] = 28.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0xF] = 32f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[0x10] = 32f;
                    break;
                // Level 3 ramps twice as steeply: indices 6 to 9 go from 6.4 to 25.6, and indices
                // from 10 up to CUI_ESC_NUM_GE_LUT_COEFFICIENTS are held at 32.
                case 3:
                    {
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 6.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 12.8f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 19.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 25.6f;
                        for (int i = 0x0A; i < CUI_ESC_NUM_GE_LUT_COEFFICIENTS; ++i)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32f;
                        }
                        break;
                    }
                // Level 4 also lifts the low indices: 0 to 5 are set to 9.6, 6 to 9 climb in steps
                // of 4.8 from 14.4 to 28.8, and the rest are set to 32.
                case 4:
                    {
                        for (int i = 0; (i < 6) && (i < CUI_ESC_NUM_GE_LUT_COEFFICIENTS); ++i)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 9.6f;
                        }
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[0x06] = 14.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[0x07] = 19.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[0x08] = 24f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[0x09] = 28.8f;
                        for (int i = 0x0A; i < CUI_ESC_NUM_GE_LUT_COEFFICIENTS; ++i)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32f;
                        }
                        break;
                    }
                // Level 5 sets every entry to 32, the full strength.
                case 5:
                    {
                        for (int i = 0; i < CUI_ESC_NUM_GE_LUT_COEFFICIENTS; ++i)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32f;
                        }
                        // When bflag is false, the slot at offset 9 is replaced by an identity
                        // matrix, with ones at 9, 13 and 17 in row-major order. The shown callers
                        // pass true, which keeps the computed gamut matrix.
                        if (!bflag)
                        {
                            int index1 = 9;
                            for (int i = 0; i < 9; ++i)
                            {
                                CSCArgs.stCustomWGParams.flCSCCoefecients[index1 + i] = 0.0f;
                            }
                            CSCArgs.stCustomWGParams.flCSCCoefecients[index1] = 1f;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[1 + index1 + 3] = 1f;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[2 + index1 + 6] = 1f;
                        }
                        break;
                    }
                case 1:
                    break;
                default:
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("FillLUTCoeffs. default case - due to invalid paramater.", LogLevel.Error);
                    break;
            }

            //Fill custom struct.
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.stCustomWGParams.eFlag = EscapeCallGen9.CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = (uint)displayID;
            // Both enable bits are set on every path, including level 1 and an invalid level.
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = 1;
            CSCArgs.stCustomWGParams.bEnable = 1;
        }

        /// <summary>
        /// Applies hue and saturation. On displays reporting wide gamut support, they are merged
        /// into the wide gamut matrix. Otherwise they go through the plain hue and saturation
        /// matrix. The wide gamut path relies on _HueSaturationCSC having been filled by
        /// GetDisplayColorsFeatures.
        /// </summary>
        public override void SetHueSaturationWG(DisplayColorData colorData, float hue, float saturation, int gamutExpansionLevel)
        {
            float[] fArray = new float[9];
            if (colorData.ColorFeatures.WideGamutSuported)
            {
                CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG wGamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                GetWideGamut(colorData.DisplayID, ref wGamutMatrix);
                // Clearing comes before the CSC and lookup steps, so a display without gamut
                // expansion is sent a zeroed table.
                ClearLUTCoeffs(wGamutMatrix);
                CalculateCSCCoeffsEx(wGamutMatrix, _HueSaturationCSC, gamutExpansionLevel);
                EnableCSCBlocks(colorData.DisplayID, ref wGamutMatrix);
                if (colorData.ColorFeatures.GamutExpansionSupported)
                {
                    // The order matters here. FillLUTCoeffs sets the level's curve, and
                    // ChangeWeights then reduces it for the requested hue and saturation.
                    // Reversing them would overwrite the reduction.
                    FillLUTCoeffs(colorData.DisplayID, ref wGamutMatrix, gamutExpansionLevel, true);
                    ChangeWeights(wGamutMatrix, hue, saturation);
                }
                else
                {
                    this.DisableGEunit(colorData.DisplayID, ref wGamutMatrix);
                }
                SetWideGamutMatrix(ref wGamutMatrix);
            }
            else
            {
                // Without wide gamut, the nine coefficients come from ValidateAndCorrect. That
                // call is told whether the driver's CSC mode differs from RGB-to-YUV, which is
                // treated as RGB.
                bool bRGB = false;
                CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HSMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS
                {
                    ulDisplayID = (uint)colorData.DisplayID,
                    bCSCFeatureSupport = 0
                };
                GetHueSaturationMatrix(ref HSMatrix);
                if (HSMatrix.stConfigParams.eCSCMode != EscapeCallGen9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    bRGB = true;
                }
                ValidateAndCorrect(hue, saturation, bRGB, ref fArray);
                EnableHueSatCSC(colorData.DisplayID, ref HSMatrix, fArray);
                SetHueSaturationMatrix(ref HSMatrix);
            }
        }
    
        /// <summary>
        /// Turns wide gamut on or off for a display. When it is enabled and the current wide gamut
        /// parameters can be read, it recomputes the coefficients (unless the display uses a custom
        /// CSC), resets and refills the lookup table for gamutExpansionLevel, and sends the result.
        /// If the read fails, nothing is sent.
        /// </summary>
        public void SetDisplayColorWideGamutInfo(DisplayColorData colorData, int gamutExpansionLevel)
        {
            if (colorData.ColorFeatures.WideGamutEnabled)
            {
                EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                NativeMethods.NTStatus WGStatus = GetWideGamut(colorData.DisplayID, ref CSCArgs);
                if (WGStatus == NativeMethods.NTStatus.Success)
                {
                    // With CustomCSC set, the coefficients read from the driver are kept as they
                    // are and not rebuilt from chromaticity.
                    if (!colorData.ColorFeatures.CustomCSC)
                        CalculateCSCCoeffs(CSCArgs);
                    EnableWGCSCBlocks(colorData.DisplayID, CSCArgs);
                    ClearLUTCoeffs(CSCArgs);
                    FillLUTCoeffs(colorData.DisplayID, ref CSCArgs, gamutExpansionLevel, true);
                    SetWideGamutMatrix(ref CSCArgs);
                }
            }
            else
            {
                // Disabling needs no read first. A fresh set request with bEnable 0 for the custom
                // wide gamut matrix type is sent directly.
                EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
                CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
                CSCArgs.ulDisplayID = (uint)colorData.DisplayID;
                CSCArgs.stCustomWGParams.bEnable = 0;
                SetWideGamutMatrix(ref CSCArgs);
            }
        }

        /// <summary>
        /// Returns true only when all eight chromaticity fields (x and y for red, green, blue and
        /// white) are zero. Any non-zero field gives false.
        /// </summary>
        private bool ChromaticityEnabled(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG GamutMatrix)
        {
            if (GamutMatrix.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 != (ushort)0 || GamutMatrix.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 != (ushort)0 || (GamutMatrix.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 != (ushort)0 || GamutMatrix.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 != (ushort)0) || (GamutMatrix.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 != (ushort)0 || GamutMatrix.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 != (ushort)0 || (GamutMatrix.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 != (ushort)0 || GamutMatrix.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 != (ushort)0)))
                return false;
            return true;
        }

        /// <summary>
        /// The display type is the byte found after shifting the ID right by SET_REG_VALUE bits.
        /// Higher bits are discarded by the mask.
        /// </summary>
        private EscapeCallGen9.CUI_DISPLAY_TYPE DeviceIDToDisplayType(uint deviceID)
        {
            uint num = deviceID >> SET_REG_VALUE;
            return (EscapeCallGen9.CUI_DISPLAY_TYPE)(byte)(num & (uint)byte.MaxValue);
        }

        /// <summary>
        /// Resets both LACE flags to false. It then asks LACESupported only for embedded
        /// DisplayPort and MIPI panels. LACEEnabled is never set to true here.
        /// </summary>
        private void GetDisplayLACE(int displayID, ref EscapeCallGen9.CUI_DISPLAY_LACE dispLACE)
        {
            dispLACE.LACESupported = false;
            dispLACE.LACEEnabled = false;
            EscapeCallGen9.CUI_DISPLAY_TYPE displayType = this.DeviceIDToDisplayType((uint)displayID);
            if (displayType != EscapeCallGen9.CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT && displayType != EscapeCallGen9.CUI_DISPLAY_TYPE.LFP_MIPI)
                return;
            dispLACE.LACESupported = this.LACESupported();
        }

        /// <summary>
        /// Widens the driver's 16-bit gamma ramps into the application's 32-bit arrays. The arrays
        /// are sized to the driver's ramp lengths, but only the first usValidEntries entries are
        /// copied, so the rest stay zero. usValidEntries must not exceed any ramp length.
        /// </summary>
        private void ConvertToMIVOVEXGamma(
          EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS driverGamma,
          ref MIVOVEX_Gamma gamma)
        {
            gamma.Red = new uint[driverGamma.GammaData.Red.Length];
            gamma.Green = new uint[driverGamma.GammaData.Green.Length];
            gamma.Blue = new uint[driverGamma.GammaData.Blue.Length];
            gamma.usValidEntries = driverGamma.GammaData.usValidEntries;
            for (int index = 0; (uint)index < driverGamma.GammaData.usValidEntries; ++index)
            {
                gamma.Red[index] = (uint)driverGamma.GammaData.Red[index];
                gamma.Green[index] = (uint)driverGamma.GammaData.Green[index];
                gamma.Blue[index] = (uint)driverGamma.GammaData.Blue[index];
            }
        }

        /// <summary>
        /// Narrows the application's gamma ramps back to the driver's 16-bit format. In the default
        /// unchecked context, values above 65535 and usValidEntries keep only their low 16 bits. As
        /// in the reverse conversion, only the valid entries are copied.
        /// </summary>
        private void ConvertToDriverGamma(
          MIVOVEX_Gamma gamma,
          ref EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS driverGamma)
        {
            driverGamma.GammaData.Red = new ushort[gamma.Red.Length];
            driverGamma.GammaData.Green = new ushort[gamma.Green.Length];
            driverGamma.GammaData.Blue = new ushort[gamma.Blue.Length];
            driverGamma.GammaData.usValidEntries = (ushort)gamma.usValidEntries;
            for (int index = 0; (uint)index < gamma.usValidEntries; ++index)
            {
                driverGamma.GammaData.Red[index] = (ushort)gamma.Red[index];
                driverGamma.GammaData.Green[index] = (ushort)gamma.Green[index];
                driverGamma.GammaData.Blue[index] = (ushort)gamma.Blue[index];
            }
        }

        /// <summary>
        /// Probes each colour feature for displayID and returns what it finds. A failed driver
        /// query leaves that feature at its default rather than failing the whole call. Side
        /// effect: _HueSaturationCSC is replaced with the driver's current hue and saturation
        /// parameters, and SetHueSaturationWG depends on this.
        /// </summary>
        public override DisplayColorFeatures GetDisplayColorsFeatures(int displayID)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.Success;
            DisplayColorFeatures colorFeatures = new DisplayColorFeatures();
            EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS driverGamma = new EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS();
            NativeMethods.NTStatus driverGammaStatus = GetDriverGamma(displayID, ref driverGamma);
            if (driverGammaStatus == NativeMethods.NTStatus.Success)
            {
                colorFeatures.GammaData.LoadDefault = false;
                this.ConvertToMIVOVEXGamma(driverGamma, ref colorFeatures.GammaData);
            }
            else
            {
                // When the gamma read fails, a 1024-entry all-zero ramp is returned with
                // LoadDefault set, so callers know to substitute defaults.
                colorFeatures.GammaData.usValidEntries = 1024U;
                colorFeatures.GammaData.Red = new UInt32[colorFeatures.GammaData.usValidEntries];
                colorFeatures.GammaData.Green = new UInt32[colorFeatures.GammaData.usValidEntries];
                colorFeatures.GammaData.Blue = new UInt32[colorFeatures.GammaData.usValidEntries];
                colorFeatures.GammaData.LoadDefault = true;
            }

            // Kept as a field rather than a local because SetHueSaturationWG later uses these
            // coefficients as the hue and saturation matrix.
            _HueSaturationCSC = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS();
            ntStatus = GetHueSaturation(displayID, ref _HueSaturationCSC);
            if (ntStatus == NativeMethods.NTStatus.Success && _HueSaturationCSC.bCSCFeatureSupport == (byte)1)
            {
                colorFeatures.HueSaturationSupported = true;
                if (_HueSaturationCSC.stConfigParams.eCSCMode != EscapeCallGen9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    colorFeatures.HueSaturationConfigRGB = true;
                }

                // Wide gamut support is only reported when hue and saturation is supported, since
                // it is read from the same structure.
                colorFeatures.WideGamutSuported = false;
                if (_HueSaturationCSC.bIsWGFeatureSuported == 1)
                {
                    colorFeatures.WideGamutSuported = true;               
                }

            }

            ////Specify default values to be crossed if the driver returns error.
            colorFeatures.NarrowGamutSupported = false;
            colorFeatures.GamutExpansionSupported = false;

            // Gamut expansion support comes from the wide gamut query's own feature flag. The
            // narrow gamut query is tried only when that flag is not set.
            EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WGMatrix = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
            ntStatus = this.GetWideGamut(displayID, ref WGMatrix);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                if (this.ChromaticityEnabled(WGMatrix))
                {
                    colorFeatures.GamutExpansionSupported = false;
                }

                //First priority is to check WideGamutSupported.
                if (WGMatrix.bIsWGFeatureSuported == (byte)1)
                    colorFeatures.GamutExpansionSupported = true;
           
                else
                {
                    // Narrow gamut is reported only when chromaticity is not all zero, the wide
                    // gamut flag is 0, and the narrow gamut flag is 1. NarrowGamutEnabled follows
                    // the expansion-enabled bit and is set only on this branch.
                    EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG NGMatrix = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    ntStatus = this.GetNarrowGamut(displayID, ref NGMatrix);
                    if (ntStatus == NativeMethods.NTStatus.Success)
                    {
                        if (this.ChromaticityEnabled(NGMatrix))
                        {
                            colorFeatures.NarrowGamutSupported = false;
                        }
                        else if (NGMatrix.bIsWGFeatureSuported == 0)
                        {
                            colorFeatures.NarrowGamutSupported = false;

                            if (NGMatrix.bIsNarrowGamutFeatureSuported == 1)
                                colorFeatures.NarrowGamutSupported = true;

                            colorFeatures.NarrowGamutEnabled = false;
                            if (NGMatrix.stCustomWGParams.bIsGamutExpansionEnabled == 1)
                                colorFeatures.NarrowGamutEnabled = true;
                        }
                        else
                        {
                            colorFeatures.NarrowGamutSupported = false;
                        }
                    }
                }
            }

            // ColorSpaceSupported is true whether or not the query succeeds. xvYCC and YCbCr
            // exclude each other here, because only the single reported colour space is matched.
            EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE pColorSpace = new EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE();
            colorFeatures.ColorSpaceSupported = true;
            ntStatus = GetColorSpace(displayID, ref pColorSpace);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                if (pColorSpace.eColorspace == EscapeCallGen9.CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_xvYCC)
                {
                    colorFeatures.xvYCCSupport = true;

                }
                else if (pColorSpace.eColorspace == EscapeCallGen9.CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr)
                {
                    colorFeatures.YCbCrSupport = true;
                    colorFeatures.YCbCrEnablePreference = pColorSpace.bEnablePreference == 1;
                }
            }

            colorFeatures.DisplayLACESupported = false;
            EscapeCallGen9.CUI_DISPLAY_TYPE displayType = DeviceIDToDisplayType((uint)displayID);


            // LACE is looked at only for embedded DisplayPort. The power manager is initialised
            // before the LACE query on that path.
            if (displayType == CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT)
            {
                EscapeCallGen9.CUI_DISPLAY_LACE LaceInfo = new EscapeCallGen9.CUI_DISPLAY_LACE();

                PowerManager.InitPowerManager();
                GetDisplayLACE(displayID, ref LaceInfo);
                colorFeatures.DisplayLACESupported = LaceInfo.LACESupported;


                if (PlatformCapability.ALSSensorAvailable())
                {
                    colorFeatures.DisplayLACESupported = false;
                }
            }

            return colorFeatures;
        }

        /// <summary>
        /// Reads the current hue and saturation matrix, then replaces its nine coefficients with
        /// values from ValidateAndCorrect for the requested hue and saturation and writes it back.
        /// If the read fails, that status is returned and nothing is written.
        /// </summary>
        public override NativeMethods.NTStatus SetHueSaturation(DisplayColorData dispColorData)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.Success;
            float[] mt = new float[9];

            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HSMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS
            {
                ulDisplayID = (uint)dispColorData.DisplayID,
                bCSCFeatureSupport = 0
            };
            ntStatus = GetHueSaturationMatrix(ref HSMatrix);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                bool bRGB = false;
                // The RGB flag is set for every CSC mode other than RGB-to-YUV, and it changes how
                // ValidateAndCorrect builds the coefficients.
                if (HSMatrix.stConfigParams.eCSCMode != EscapeCallGen9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    bRGB = true;
                }
                ValidateAndCorrect(dispColorData.Hue, dispColorData.Saturation, bRGB, ref mt);

                HSMatrix.stConfigParams.flCSCCoefecients = mt;
                ntStatus = SetHueSaturationMatrix(ref HSMatrix);
            }

            return ntStatus;
        }

        /// <summary>
        /// Brightness and contrast are applied as the gamma ramp already computed in GammaData.
        /// This method only converts it to the driver's format and sends it.
        /// </summary>
        public override NativeMethods.NTStatus SetBrightnessContrast(DisplayColorData dispColorData)
        {
            EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS driverGamma = new EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS();
            this.ConvertToDriverGamma(dispColorData.ColorFeatures.GammaData, ref driverGamma);
            return this.SetDriverGamma(dispColorData.DisplayID, driverGamma);
        }

        /// <summary>
        /// Requests the YCbCr colour space, with the preference bit as 1 when YCbCrValue is true
        /// and 0 otherwise. Returns the driver status.
        /// </summary>
        public override NativeMethods.NTStatus SetYCbCr(DisplayColorData dispColorData)

        {
            EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE PColorSpace = new EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE();

            PColorSpace.ulDisplayUID = dispColorData.DisplayID;
            PColorSpace.eColorspace = CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr;
            PColorSpace.bEnablePreference = 0;
            if (dispColorData.YCbCrValue)
            {
                PColorSpace.bEnablePreference = 1;
            }
            return SetColorSpace(PColorSpace);
        }

        /// <summary>
        /// Returns true only when the colour space query leaves bEnablePreference at 1. The
        /// preference is preset to 0 and the query's status is not checked.
        /// </summary>
        public override bool GetYCbCr(int displayID)
        {
            bool bYCbCr = false;
            EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE pColorSpace = new EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE();
            pColorSpace.ulDisplayUID = displayID;
            pColorSpace.eColorspace = CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr;
            pColorSpace.bEnablePreference = 0;
            GetColorSpace(displayID, ref pColorSpace);

            bYCbCr = false;
            if (pColorSpace.bEnablePreference == 1)
            {
                bYCbCr = true;
            }
            return bYCbCr;
        }

        /// <summary>
        /// Colour accuracy counts as on only when the narrow gamut read succeeds, the wide gamut
        /// flag is 0 and gamut expansion is marked enabled. Any failure gives false.
        /// </summary>
        public override bool GetColorAccuracyValue(int displayID)
        {
            bool bColorAccuracy = false;
            EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            CSCArgs.ulDisplayID = (uint)displayID;
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;

            NativeMethods.NTStatus ntStatus = GetNarrowGamutMatrix(ref CSCArgs);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                if (CSCArgs.bIsWGFeatureSuported == 0)
                {
                    if (CSCArgs.stCustomWGParams.bIsGamutExpansionEnabled == 1)
                        bColorAccuracy = true;
                }
            }

            return bColorAccuracy;
        }


        /// <summary>
        /// Reads the current narrow gamut parameters and writes them back with only the enable bit
        /// changed and gamut expansion turned off. Fetching first keeps the driver's other fields
        /// intact. If the read fails, its status is returned and nothing is written.
        /// </summary>
        public override NativeMethods.NTStatus SetColorAccuracyValue(DisplayColorData dispColorData)
        {
            EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs = new EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            CSCArgs.ulDisplayID = (uint)dispColorData.DisplayID;
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            NativeMethods.NTStatus ntStatus = GetNarrowGamutMatrix(ref CSCArgs);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                // The same structure is reused for the write, so only the operation type needs to
                // change from get to set.
                CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
                CSCArgs.stCustomWGParams.bEnableGamutExpansion = 0;
                if (dispColorData.ColorAccuracyValue)
                {
                    CSCArgs.stCustomWGParams.bEnable = 1;
                }
                else
                {
                    CSCArgs.stCustomWGParams.bEnable = 0;
                }
                ntStatus = SetNarrowGamutMatrix(CSCArgs);
            }
            return ntStatus;
        }
    }
}
