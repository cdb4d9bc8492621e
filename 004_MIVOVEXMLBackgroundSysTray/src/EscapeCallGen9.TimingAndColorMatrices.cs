/*
 * Adds display-driver operations to the partial EscapeCallGen9 class, all built on one pattern:
 * take a request header from GetDisplayHeader for a function code, then send it with an argument
 * struct through DriverInterface<T>.InvokeDriverEscape. Because the struct is passed by ref, the
 * request fields set before the call are sent in, and the driver's answer is read back from the
 * same struct. The request fields (display ID, matrix type, operation type) must be set before
 * each call, since one escape code serves several get and set requests. Besides current timing,
 * gamma, colour space and colour-matrix get/set calls, the class holds private 3x3 float math for
 * building hue/saturation matrices and RGB-to-XYZ transforms. All adaptive-sync members report the
 * feature as absent or unsupported.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;
    using global::IXROREL.CommonLibrary.Logging;

    /// <summary>
    /// This is the base class for platforms that don't have AdaptiveSync support
    /// </summary>
    public partial class EscapeCallGen9 : EscapeCall
    {
        /// <summary>
        /// Gets display detailed timing table
        /// </summary>
        /// <param name="pathIndex">screen index.</param>
        /// <param name="driverMode">Present driver mode.</param>
        /// <returns>current SSC detailed timing</returns>
        private DCVideoSignalInfo? GetTargetTiming(uint pathIndex, Display.DriverModeInfo driverMode)
        {
            // Works in two escapes. It reads the current topology, overwrites the mode of the
            // chosen path with the source size, refresh rate and compensation from driverMode, and
            // asks the driver to turn that topology into rational timings. It returns null if the
            // first query fails or the path's vsync fraction has a zero part. pathIndex must be a
            // valid index into both stPathInfo and stRR_RationalInfo, or the array access throws.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotImplemented;
            EscapeCallGen9.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS queryConfigArg = new EscapeCallGen9.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(gfxHeader, ref queryConfigArg);
            if (status == NativeMethods.NTStatus.Success)
            {
                EscapeCallGen9.CUI_ESC_CONVERT_RR_RATIONAL_ARGS convertRefreshRateArg = new EscapeCallGen9.CUI_ESC_CONVERT_RR_RATIONAL_ARGS();
                // The whole current topology is carried over so that only the chosen path's mode
                // differs from what the driver already runs; the other paths reach the conversion
                // as they are.
                convertRefreshRateArg.stTopology = queryConfigArg.stTopology;
                convertRefreshRateArg.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceX = driverMode.usSourceX;
                convertRefreshRateArg.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceY = driverMode.usSourceY;
                convertRefreshRateArg.stTopology.stPathInfo[pathIndex].stModeInfo.usRefreshRate = driverMode.usRefreshRate;
                convertRefreshRateArg.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.usCompensation = driverMode.usCompensation;

                gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_CONVERT_RR_RATIONAL);
                status = DriverInterface<EscapeCallGen9.CUI_ESC_CONVERT_RR_RATIONAL_ARGS>.InvokeDriverEscape(gfxHeader, ref convertRefreshRateArg);
                // A zero numerator or denominator would make the vsync rate undefined, so that
                // case falls through to null. Otherwise, for example, 60000/1001 gives about 59.94
                // Hz.
                if (convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVSyncNumerator != 0 && convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVSyncDenominator != 0)
                {
                    DCVideoSignalInfo sscTiming = new DCVideoSignalInfo();
                    sscTiming.vSyncFreq.numerator = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVSyncNumerator;
                    sscTiming.vSyncFreq.denominator = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVSyncDenominator;
                    sscTiming.hSyncFreq.numerator = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulHSyncNumerator;
                    sscTiming.hSyncFreq.denominator = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulHSyncDenominator;
                    sscTiming.pixelRate = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulPixelRate;
                    sscTiming.activeSize.cx = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulHActive;
                    sscTiming.activeSize.cy = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVActive;
                    sscTiming.totalSize.cx = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulHTotal;
                    sscTiming.totalSize.cy = convertRefreshRateArg.stRR_RationalInfo[pathIndex].ulVTotal;
                    // The scan order is always set to progressive, whatever the driver mode was.
                    sscTiming.ScanLineOrdering = DCScanLineOrdering.Progressive;

                    return sscTiming;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if Adaptive Sync feature is supported and return the status.
        /// Works for both ADL and ADLX based tray apps
        /// </summary>
        /// <param name="uDisplayID">uDisplayID is not used in this call.</param>
        /// <returns>true if panel supports VRR</returns>
        public override bool AdaptiveSyncDisplayPresent(int uDisplayID = -1)
        {
            // Always returns false; the display ID is ignored.
            return false;
        }

        /// <summary>
        /// Returns true if VRR is supported on the display with current driver and os versions.
        /// Works for both ADL and ADLX based tray apps
        /// </summary>
        /// <param name="displayID">display Id.</param>
        /// <param name="vrrInfo">output parameter to return if the display supports vrr feature.</param>
        /// <returns>Returns the NT status</returns>
        public override NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, ref global::IXROREL.CommonLibrary.Model.Display.AdaptiveSync vrrInfo)
        {
            // Both flags are set to false before NotSupported is returned, so a caller that
            // ignores the status still reads a defined "off" state.
            vrrInfo.Supported = false;
            vrrInfo.VRREnable = false;
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Enable/disable the adaptive sync feature
        /// </summary>
        /// <param name="displayID">display Id.</param>
        /// <param name="bEnable">Enable/Disable the adaptive sync feature.</param>
        /// <returns>Returns the NT status</returns>
        public override NativeMethods.NTStatus SetAdaptiveSync(int displayID, bool bEnable)
        {
            // Makes no driver call and always returns NotSupported, as do the low and high FPS
            // variants below.
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Enable/disable the adaptive sync feature
        /// </summary>
        /// <param name="displayID">display Id.</param>
        /// <param name="bEnable">Enable/Disable the adaptive sync feature.</param>
        /// <returns>Returns the NT status</returns>
        public override NativeMethods.NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Enable/disable the adaptive sync feature
        /// </summary>
        /// <param name="displayID">display Id.</param>
        /// <param name="bEnable">Enable/Disable the adaptive sync feature.</param>
        /// <returns>Returns the NT status</returns>
        public override NativeMethods.NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// matrixmult_3x3 function
        /// </summary>
        /// <param name="matrix1">matrix1 parameter</param>
        /// <param name="matrix2">matrix2 parameter</param>
        /// <param name="result">result parameter</param>
        private void matrixmult_3x3(float[,] matrix1, float[,] matrix2, ref float[,] result)
        {
            // Computes result = matrix1 × matrix2 as a row-by-column product, writing each cell in
            // place. result must therefore be a different array from both inputs, or later cells
            // would read values already overwritten.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    result[i, j] =
                        (matrix1[i, 0] * matrix2[0, j]) +
                        (matrix1[i, 1] * matrix2[1, j]) +
                        (matrix1[i, 2] * matrix2[2, j]);
                }
            }
        }

        /// <summary>
        /// mat_Determinant function
        /// </summary>
        /// <param name="s">s parameter</param>
        /// <returns>Float determinant</returns>
        private float mat_Determinant(float[,] s)
        {
            // Expands along the first column, taking each entry of column 0 times its 2x2 minor
            // with alternating signs. For the identity this gives 1×(1×1−0×0) − 0 + 0 = 1.
            float determinant = s[0, 0] * (s[1, 1] * s[2, 2] - s[2, 1] * s[1, 2])
                      - s[1, 0] * (s[0, 1] * s[2, 2] - s[2, 1] * s[0, 2])
                      + s[2, 0] * (s[0, 1] * s[1, 2] - s[1, 1] * s[0, 2]);

            return determinant;
        }

        /// <summary>
        /// Hue and Saturation correction using Rotaion matrix.
        /// For ROTATION_MATRIX = cos(hue) sin(hue)
        ///                     -sin(hue) cos(hue)
        /// hue range from ‐180 to +180 degree
        /// sat range from ‐50 to +50 %
        /// </summary>
        /// <param name="fHue">fHue parameter</param>
        /// <param name="fSaturation">fSaturation parameter</param>
        /// <param name="bRGB">bRGB parameter</param>
        /// <param name="CoEff">CoEff parameter</param>
        private void ApplyHueSaturationCorrection(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            // Builds a 3x3 correction that leaves component 0 alone and, on components 1 and 2,
            // rotates by fHue degrees and scales by 1 + fSaturation/100. The nine results go row
            // by row into CoEff, which must hold at least 9 entries. For example, hue 0 with
            // saturation 50 gives diag(1, 1.5, 1.5).
            // Degrees are converted to radians because Math.Cos and Math.Sin take radians; 90°
            // becomes π/2, giving cos 0 and sin 1.
            float angle = fHue * (float)(Math.PI / 180.0);
            float[,] ROTATION_MATRIX = new float[3, 3];
            float[,] tempMatrix = new float[3, 3];
            float[,] tempMatrix2 = new float[3, 3];

            // Setting the rotation matrix
            ROTATION_MATRIX[0, 0] = 1.0f;
            ROTATION_MATRIX[0, 1] = 0.0f;
            ROTATION_MATRIX[0, 2] = 0.0f;
            ROTATION_MATRIX[1, 0] = 0.0f;
            ROTATION_MATRIX[1, 1] = (float)Math.Cos(angle);
            ROTATION_MATRIX[1, 2] = -(float)Math.Sin(angle);
            ROTATION_MATRIX[2, 0] = 0.0f;
            ROTATION_MATRIX[2, 1] = (float)Math.Sin(angle);
            ROTATION_MATRIX[2, 2] = (float)Math.Cos(angle);

            // Saturation adjustment To Adjust Saturation once hue is adjusted.
            float satFactor = 1.0f + (fSaturation / 100.0f);

            // Saturation adjusment matrix
            float[,] SAT_ADJ_MATRIX = new float[3, 3];
            SAT_ADJ_MATRIX[0, 0] = 1;
            SAT_ADJ_MATRIX[0, 1] = 0f;
            SAT_ADJ_MATRIX[0, 2] = 0f;
            SAT_ADJ_MATRIX[1, 0] = 0f;
            SAT_ADJ_MATRIX[1, 1] = satFactor;
            SAT_ADJ_MATRIX[1, 2] = 0f;
            SAT_ADJ_MATRIX[2, 0] = 0f;
            SAT_ADJ_MATRIX[2, 1] = 0f;
            SAT_ADJ_MATRIX[2, 2] = satFactor;

            // In RGB mode the product is YUV_To_RGB_709 × SAT × ROT × RGB_To_YUV_709. Applied to a
            // colour column, this converts it with RGB_To_YUV_709 first, then rotates, then
            // scales, then converts back with YUV_To_RGB_709. The results alternate between
            // tempMatrix and tempMatrix2 so that no multiply writes into one of its own inputs.
            if (bRGB)
            {
                matrixmult_3x3(YUV_To_RGB_709, SAT_ADJ_MATRIX, ref tempMatrix);
                matrixmult_3x3(tempMatrix, ROTATION_MATRIX, ref tempMatrix2);
                matrixmult_3x3(tempMatrix2, RGB_To_YUV_709, ref tempMatrix);
            }
            else
            {
                // Without RGB conversion, the matrix is just saturation times rotation and acts
                // directly on the input components.
                matrixmult_3x3(SAT_ADJ_MATRIX, ROTATION_MATRIX, ref tempMatrix);
            }

            // Filling the correction matrix in driver command format
            int j = 0;
            // Row-major flattening puts the diagonal at CoEff[0], CoEff[4] and CoEff[8], the same
            // slots the identity shortcut in ValidateAndCorrect writes.
            for (int i = 0; i < 3; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    CoEff[j] = tempMatrix[i, k];
                    j++;
                }
            }
        }

        /// <summary>
        /// Hue 0 or 360 with saturation 0 means no change, so only the three diagonal slots are set
        /// to 1. The other six entries keep whatever the caller's array held. Any other input goes
        /// through the full matrix build. The comparisons are exact float equality, so 359.9999
        /// takes the full path.
        /// </summary>
        private void ValidateAndCorrect(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            if ((fHue.Equals(0) || fHue.Equals(360)) && fSaturation.Equals(0))
            {
                CoEff[0] = CoEff[4] = CoEff[8] = 1f;
            }
            else
            {
                ApplyHueSaturationCorrection(fHue, fSaturation, bRGB, ref CoEff);
            }
        }

        /// <summary>
        /// Sends the default-gamma query; on return colorDefault holds what the driver wrote into
        /// it, and the status tells whether that content is valid.
        /// </summary>
        private NativeMethods.NTStatus GetDefaultColor(ref EscapeCallGen9.CUI_ESC_GET_DEFAULT_GAMMA_ARGS colorDefault)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;

            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_DEFAULT_GAMMA);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_DEFAULT_GAMMA_ARGS>.InvokeDriverEscape(gfxHeader, ref colorDefault);

            return status;
        }

        /// <summary>
        /// Despite its name, this overload for the wide-gamut argument struct asks for the custom
        /// wide-gamut matrix type. That is the same request GetWideGamutMatrix makes.
        /// </summary>
        private NativeMethods.NTStatus GetHueSaturationMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;

            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;

            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// Sends a set request for the custom wide-gamut matrix using whatever coefficients and
        /// flags the caller put in CSCArgs. Only the matrix type and operation type are overwritten
        /// here.
        /// </summary>
        private NativeMethods.NTStatus SetHueSaturationMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;

            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;

            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// This overload, for the plain CSC argument struct, asks for the hue-and-saturation matrix
        /// type. Overload resolution on the struct type picks the matrix kind.
        /// </summary>
        private NativeMethods.NTStatus GetHueSaturationMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// Writes the hue-and-saturation matrix. The caller must fill the display ID and
        /// coefficients beforehand, since only the two type fields are set here.
        /// </summary>
        private NativeMethods.NTStatus SetHueSaturationMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// All matrix get/set helpers share the escape code COM_ESC_GET_SET_CSC_COEFFICIENTS. The
        /// driver tells the requests apart only by eMatrixType and eCSCOperationType, which is why
        /// every helper sets both before sending.
        /// </summary>
        private NativeMethods.NTStatus GetWideGamutMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        private NativeMethods.NTStatus SetWideGamutMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// Asks for the custom narrow-gamut matrix; GetCustomNGMatrix below sends the identical
        /// request.
        /// </summary>
        private NativeMethods.NTStatus GetNarrowGamutMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// CSCArgs is taken by value, so the type fields set here and anything the driver writes
        /// back stay in this local copy; the caller gets only the status.
        /// </summary>
        private NativeMethods.NTStatus SetNarrowGamutMatrix(EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// Reads the custom gamut LUT matrix type, using the same get/set escape code as the other
        /// matrix helpers.
        /// </summary>
        private NativeMethods.NTStatus GetCustomGamutLUTMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        private NativeMethods.NTStatus GetCustomNGMatrix(ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidDisplayAdapter;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(gfxHeader, ref CSCArgs);

            return status;
        }

        /// <summary>
        /// Fills the display ID, marks the request as a get and clears bEnablePreference before
        /// sending. The caller reads the colour space from the struct through ref, and a failed
        /// escape is logged before its status is returned.
        /// </summary>
        private NativeMethods.NTStatus GetColorSpace(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE colorSpace)
        {
            colorSpace.ulDisplayUID = displayID;
            colorSpace.OpType = EscapeCallGen9.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_GET;
            colorSpace.bEnablePreference = 0;

            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_COLORSPACE);
            NativeMethods.NTStatus status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE>.InvokeDriverEscape(gfxHeader, ref colorSpace);

            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetColorSpace. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// Only OpType is set here, so the caller must already have filled the display ID and the
        /// values to apply. The struct is passed by value, so driver output does not reach the
        /// caller.
        /// </summary>
        private NativeMethods.NTStatus SetColorSpace(EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE colorSpace)
        {
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_COLORSPACE);

            colorSpace.OpType = EscapeCallGen9.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_SET;
            NativeMethods.NTStatus status = DriverInterface<EscapeCallGen9.CUI_ESC_GET_SET_COLORSPACE>.InvokeDriverEscape(gfxHeader, ref colorSpace);

            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetColorSpace. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// GetDriverGamma function
        /// </summary>
        /// <param name="deviceID">deviceID parameter</param>
        /// <param name="dispGamma">dispGamma parameter</param>
        /// <returns>NTStatus</returns>
        public NativeMethods.NTStatus GetDriverGamma(int deviceID, ref EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS dispGamma)
        {
            // The request goes out as COM_ESC_GET_LAST_APPLIED_GAMMA but reuses the set-gamma
            // argument struct. The LUT type is forced to relative, so the reply is read in the
            // same form SetDriverGamma writes.
            dispGamma.ulDeviceUID = deviceID;
            dispGamma.eLUTType = EscapeCallGen9.CUI_ESC_GAMMA_LUT_TYPE.CUI_ESC_LUT_TYPE_RELATIVE;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_GET_LAST_APPLIED_GAMMA);
            NativeMethods.NTStatus status = DriverInterface<EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS>.InvokeDriverEscape(gfxHeader, ref dispGamma);
            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// SetDriverGamma function
        /// </summary>
        /// <param name="deviceID">deviceID parameter</param>
        /// <param name="dispGamma">dispGamma parameter</param>
        /// <returns>NTStatus</returns>
        public NativeMethods.NTStatus SetDriverGamma(int deviceID, EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS dispGamma)
        {
            // Forces the relative LUT type and the device ID onto a local copy of the caller's
            // gamma table before sending. Failures are logged and returned, not thrown.
            dispGamma.ulDeviceUID = deviceID;
            dispGamma.eLUTType = EscapeCallGen9.CUI_ESC_GAMMA_LUT_TYPE.CUI_ESC_LUT_TYPE_RELATIVE;
            GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(EscapeCallGen9.CUI_COM_FUNCTIONS.COM_ESC_SET_GAMMA);
            NativeMethods.NTStatus status = DriverInterface<EscapeCallGen9.CUI_ESC_SET_GAMMA_ARGS>.InvokeDriverEscape(gfxHeader, ref dispGamma);
            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDriverGamma. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// GetWideGamut function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>
        /// <param name="WideGamutCSC">WideGamutCSC parameter</param>
        /// <returns>NTStatus</returns>
        private NativeMethods.NTStatus GetWideGamut(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WideGamutCSC)
        {
            // The display ID is filled in and the support flag zeroed before the request. After a
            // successful call, the caller reads the driver's reply from WideGamutCSC through ref.
            WideGamutCSC.ulDisplayID = displayID;
            WideGamutCSC.bIsWGFeatureSuported = 0;
            NativeMethods.NTStatus status = GetWideGamutMatrix(ref WideGamutCSC);
            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetWideGamut. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// GetNarrowGamut function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>
        /// <param name="NarrowGamutCSC">NarrowGamutCSC parameter</param>
        /// <returns>NTStatus</returns>
        private NativeMethods.NTStatus GetNarrowGamut(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG NarrowGamutCSC)
        {
            // Same steps as GetWideGamut, but through the narrow-gamut matrix request.
            NarrowGamutCSC.ulDisplayID = displayID;
            NarrowGamutCSC.bIsWGFeatureSuported = 0;
            NativeMethods.NTStatus status = GetNarrowGamutMatrix(ref NarrowGamutCSC);
            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetNarrowGamut. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// GetHueSaturation function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>        
        /// <param name="HueSaturationCSC">HueSaturationCSC parameter</param>
        /// <returns>NTStatus</returns>
        private NativeMethods.NTStatus GetHueSaturation(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HueSaturationCSC)
        {
            // Clears bCSCFeatureSupport and fills the display ID, then reads the
            // hue-and-saturation matrix through the plain-struct overload of
            // GetHueSaturationMatrix.
            HueSaturationCSC.ulDisplayID = displayID;
            HueSaturationCSC.bCSCFeatureSupport = 0;
            NativeMethods.NTStatus status = GetHueSaturationMatrix(ref HueSaturationCSC);
            if (status != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHueSaturation. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// EnableCSCBlocks function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>        
        /// <param name="CSCArgs">CSCArgs parameter</param>
        private void EnableCSCBlocks(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            //It will enable Custom CSC on Desktop and program it from hueSat to csc_wg model
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            // The fields are set on the caller's struct. The status of the set call is dropped.
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.stCustomWGParams.eFlag = EscapeCallGen9.CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnable = 1;
            SetWideGamutMatrix(ref CSCArgs);
        }

        /// <summary>
        /// DisableGEunit function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>        
        /// <param name="CSCArgs">CSCArgs parameter</param>
        private void DisableGEunit(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            //It will disable Gamut Expansion
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.stCustomWGParams.eFlag = EscapeCallGen9.CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = 0;
            CSCArgs.stCustomWGParams.bEnable = 1;
        }

        /// <summary>
        /// EnableHueSatCSC function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>        
        /// <param name="CSCArgs">CSCArgs parameter</param>
        /// <param name="CoEff">CoEff parameter</param>
        private void EnableHueSatCSC(int displayID, ref EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs, float[] CoEff)
        {
            CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stConfigParams.eCSCMode = EscapeCallGen9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Rgb;
            CSCArgs.bCSCFeatureSupport = 1;
            // Copies the nine row-major coefficients, in the order ApplyHueSaturationCorrection
            // produces them. Both CoEff and flCSCCoefecients must hold at least 9 elements, or
            // Array.Copy throws.
            Array.Copy(CoEff, CSCArgs.stConfigParams.flCSCCoefecients, 9);
        }

        /// <summary>
        /// EnableWGCSCBlocks function
        /// </summary>
        /// <param name="displayID">displayID parameter</param>        
        /// <param name="CSCArgs">CSCArgs parameter</param>
        private void EnableWGCSCBlocks(int displayID, EscapeCallGen9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            // The set request is sent only when the caller's struct shows custom wide-gamut as
            // disabled. If bEnable is already nonzero, no driver call is made.
            if (CSCArgs.stCustomWGParams.bEnable == 0)
            {
                CSCArgs.eCSCOperationType = EscapeCallGen9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
                CSCArgs.eMatrixType = EscapeCallGen9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
                CSCArgs.ulDisplayID = displayID;
                SetWideGamutMatrix(ref CSCArgs);
            }
        }

        private void Fill_coordinate(ref EscapeCallGen9.COORDINATE r, float xx, float yy)
        {
            r.x = xx;
            r.y = yy;
            // z follows from x + y + z = 1 for a chromaticity point; for example, x 0.3 and y 0.6
            // give z 0.1.
            r.z = 1.0f - xx - yy;
        }

        /// <summary>
        /// Mat_Invert3x3 function
        /// </summary>
        /// <param name="a">a parameter</param>
        /// <param name="d">d parameter</param>
        private void Mat_Invert3x3(float[,] a, float[,] d)
        {
            // Computes the inverse as the adjugate (transposed cofactors) scaled by 1/det. For the
            // identity, det is 1 and d comes out as the identity. d must be a different array from
            // a.
            float det = mat_Determinant(a);
            if (det.Equals(0))
            {
                // A zero determinant is replaced by a tiny value so the division below cannot
                // produce infinity. A singular input therefore yields a matrix of very large
                // entries rather than an error.
                det = 0.000000001f;
            }

            det = 1.0f / det;
            d[0, 0] = det * (a[2, 2] * a[1, 1] - a[2, 1] * a[1, 2]);
            d[0, 1] = det * -(a[2, 2] * a[0, 1] - a[2, 1] * a[0, 2]);
            d[0, 2] = det * (a[1, 2] * a[0, 1] - a[1, 1] * a[0, 2]);
            d[1, 0] = det * -(a[2, 2] * a[1, 0] - a[2, 0] * a[1, 2]);
            d[1, 1] = det * (a[2, 2] * a[0, 0] - a[2, 0] * a[0, 2]);
            d[1, 2] = det * -(a[1, 2] * a[0, 0] - a[1, 0] * a[0, 2]);
            d[2, 0] = det * (a[2, 1] * a[1, 0] - a[2, 0] * a[1, 1]);
            d[2, 1] = det * -(a[2, 1] * a[0, 0] - a[2, 0] * a[0, 1]);
            d[2, 2] = det * (a[1, 1] * a[0, 0] - a[1, 0] * a[0, 1]);
        }

        /// <summary>
        /// ComputeRGB_XYZTransformation function
        /// </summary>
        /// <param name="red">red parameter</param>        
        /// <param name="green">green parameter</param>
        /// <param name="blue">blue parameter</param>
        /// <param name="white">white parameter</param>
        /// <param name="RGB_To_XYZ">RGB_To_XYZ parameter</param>
        /// <param name="XYZ_To_RGB">XYZ_To_RGB parameter</param>
        private void ComputeRGB_XYZTransformation(EscapeCallGen9.COORDINATE red, EscapeCallGen9.COORDINATE green, EscapeCallGen9.COORDINATE blue, EscapeCallGen9.COORDINATE white, float[,] RGB_To_XYZ, float[,] XYZ_To_RGB)
        {
            // Solves for the weights kr, kg, kb that combine the three primaries into the white
            // point, using Cramer's rule in the xy plane with blue as the origin. If the three
            // primaries lie on one line the denominator is 0, and the float division yields
            // infinity or NaN instead of throwing.
            float denominator = (red.x - blue.x) * (green.y - blue.y) - ((red.y - blue.y) * (green.x - blue.x));
            float numeratorKr = ((white.x - blue.x) * (green.y - blue.y) - ((white.y - blue.y) * (green.x - blue.x)));
            float numeratorKg = ((red.x - blue.x) * (white.y - blue.y) - ((red.y - blue.y) * (white.x - blue.x)));
            float kr = numeratorKr / denominator;
            float kg = numeratorKg / denominator;
            // Because the weights sum to 1, they reproduce white's x, y and z at once. For
            // example, red (1,0), green (0,1), blue (0,0) and white (1/3,1/3) give kr = kg = kb =
            // 1/3.
            float kb = 1.0f - kr - kg;

            // Each column is a primary's xyz scaled by its weight and divided by white.y. RGB
            // (1,1,1) therefore maps to the white point with Y = 1: row 1 sums to white.y /
            // white.y. The example primaries above produce the identity matrix.
            RGB_To_XYZ[0, 0] = kr * red.x / white.y;
            RGB_To_XYZ[0, 1] = kg * green.x / white.y;
            RGB_To_XYZ[0, 2] = kb * blue.x / white.y;

            RGB_To_XYZ[1, 0] = kr * red.y / white.y;
            RGB_To_XYZ[1, 1] = kg * green.y / white.y;
            RGB_To_XYZ[1, 2] = kb * blue.y / white.y;

            RGB_To_XYZ[2, 0] = kr * red.z / white.y;
            RGB_To_XYZ[2, 1] = kg * green.z / white.y;
            RGB_To_XYZ[2, 2] = kb * blue.z / white.y;

            // Passing null for XYZ_To_RGB skips the inversion when only the forward transform is
            // needed.
            if (XYZ_To_RGB != null)
            {
                Mat_Invert3x3(RGB_To_XYZ, XYZ_To_RGB);
            }
        }
    }
}
