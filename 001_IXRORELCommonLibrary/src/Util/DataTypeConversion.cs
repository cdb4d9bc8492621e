using System;

namespace IXROREL.CommonLibrary.Util
{
    /// <summary>
    /// Stores a float in a DWORD registry value by its IEEE-754 bit pattern, and back.
    /// </summary>
    public static class DataTypeConversion
    {
        public static int Float2Hex(float value)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
        }

        public static float Hex2Float(int value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
        }
    }
}
