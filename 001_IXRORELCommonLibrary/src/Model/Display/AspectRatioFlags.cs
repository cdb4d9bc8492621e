/*
 * Aspect ratios, with 4:3 as 1 and 16:9 as 2; the HDMI names are aliases.
 */
namespace IXROREL.CommonLibrary.Model.Display
{
    public enum AspectRatioFlags
    {
        FourByThree = 1,
        SixteenByNine = 2,
        HDMI_43 = FourByThree,
        HDMI_169 = SixteenByNine,
    }
}
