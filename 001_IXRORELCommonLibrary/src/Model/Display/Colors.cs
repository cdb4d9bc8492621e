namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Constant RGB array indices
    /// </summary>
    public enum Colors : uint
    {
        Red,
        Green,
        Blue,
        /// <summary>
        /// NumColors equals 3, the length of an RGB array indexed by the members above.
        /// </summary>
        NumColors,
        RED = Red,
        GREEN = Green,
        BLUE = Blue,
    };
}
