/*
 * User modes numbered 0 to 2, with aliases: Enable equals Gaming, Disable equals Corporate and
 * Invalid equals Unknown.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum UserModesEnum
    {
        Gaming, ////0
        Corporate, ////1
        Unknown,////2
        Enable = Gaming,
        Disable = Corporate,
        Invalid = Unknown,
    }
}
