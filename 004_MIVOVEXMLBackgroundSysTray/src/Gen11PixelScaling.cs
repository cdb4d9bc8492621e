/*
 * Describes the single argument record exchanged with the graphics driver for nearest-neighbour
 * scaling. A caller picks a read or a write through OpCode, supplies NNScalingState when writing,
 * and reads the two support bytes in NNScalingSupport after a read.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// Delegation Model - This request will be handled by GFX driver for below OpCode
    /// </summary>
    /// <remarks>Communication between CUI and UMD_KMD is done by passing an Escape Structure to the driver.
    /// Support flag as One byte
    /// Enable/Disable/Force 1 bytes
    /// MCHBAR in Gen11 doesn't support DWORD read/write, 1 byte is only applicable., We have same scenario - GetNNScalingSupport reads only the 1st byte
    ///</remarks>
    /// <returns>Delegation Model - GFX driver will return below strucuture with required values</returns>
    public class Gen11PixelScaling
    {
        /// <summary>
        /// Struct layout is sequential by default, so the declared field order fixes the byte
        /// offsets: two 4-byte enum values, then the two support bytes. A zero-initialized instance
        /// is a read request carrying the disable state.
        /// </summary>
        public struct DD_CUI_ESC_GET_SET_NN_ARGS
        {
            public DD_CUI_ESC_NN_SCALING_OPCODE OpCode;
            public DD_CUI_ESC_NN_SCALING_STATE NNScalingState;
            public NN_SCALING_SUPPORT NNScalingSupport;
        }
        /// OpCode - Operation to be performed 
        /// DD_CUI_ESC_GET_NN_SCALING_STATE - To read the database of NNScalingFilterSupport AND ForceIntegerScalingSupport
        /// DD_CUI_ESC_SET_NN_SCALING_STATE - To perform enable/disable of NNScalingState
        public enum DD_CUI_ESC_NN_SCALING_OPCODE : uint
        {
            DD_CUI_ESC_GET_NN_SCALING_STATE = 0,
            /// <summary>
            /// Takes the value 1 by position, so reordering these members changes the numbers
            /// written into OpCode.
            /// </summary>
            DD_CUI_ESC_SET_NN_SCALING_STATE,
        }
        /// NNScalingState - Inputs
        /// DD_CUI_ESC_NN_SCALING_DISABLE - Will have any impact only for DG2 platfrom, no impact for previous gen
        /// DD_CUI_ESC_FORCE_INTEGER_SCALING_ENABLE - Will have any impact only for DG2 platfrom, no impact for previous gen
        public enum DD_CUI_ESC_NN_SCALING_STATE : uint
        {
            DD_CUI_ESC_NN_SCALING_DISABLE = 0, //Default
            /// <summary>
            /// Implicitly 1; FORCE_INTEGER_SCALING_ENABLE follows as 2.
            /// </summary>
            DD_CUI_ESC_NN_SCALING_ENABLE,
            DD_CUI_ESC_FORCE_INTEGER_SCALING_ENABLE,
        }
        /// NNScalingSupport - Output
        /// NNScalingFilterSupport - Represents byte 0 of 48 bits capability value
        /// ForceIntegerScalingSupport - Represents byte 1 of 48 bits capability value
        /// Bytes 2-5 (includes fractional part of 48 bits data, which will be represented by byte 0 and byte 1) will be OEM specific part
        public struct NN_SCALING_SUPPORT
        {
            /// <summary>
            /// Each capability is one byte, matching the single-byte reads noted above.
            /// </summary>
            public byte NNScalingFilterSupport;
            public byte ForceIntegerScalingSupport;
        }
    }
}
