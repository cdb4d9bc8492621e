namespace IXROREL.CommonLibrary.Model.Display
{
    public static class DisplayDiagnostic
    {
        /// <summary>
        /// Driver compensation (scaling) bits of a mode or path.
        /// </summary>
        public enum COMPENSATIONProperties : ushort
        {
            COMPENSATION_CENTERED = 0x1,
            COMPENSATION_STRETCHED = 0x2,
            COMPENSATION_ASPECT_RATIO = 0x4,
            COMPENSATION_IDENTITY = 0x8,
            COMPENSATION_CUSTOM_SCALING = 0x10
        }
    }
}
