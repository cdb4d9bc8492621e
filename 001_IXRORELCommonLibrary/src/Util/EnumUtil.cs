using System;
using System.Linq;

namespace IXROREL.CommonLibrary.Util
{
    /// <summary>
    /// The enum util class
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// Helper method for getting enum value (or default value if enum contains
        /// no such number). Enum list may not have consecutive numbers, and someone
        /// may pass only one number.
        /// 
        /// This might be useful when reading from database.
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <param name="value">Integer value</param>
        /// <param name="defaultValue">Default value to return if enum not defined</param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(int value, T defaultValue)
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                return (T) Enum.ToObject(typeof(T), value);
            }

            return defaultValue;
        }
    }
}
