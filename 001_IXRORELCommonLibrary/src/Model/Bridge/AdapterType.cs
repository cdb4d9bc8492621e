/*
 * Lists graphics adapter kinds; MAX equals 3, the count of the kinds before it.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum AdapterType
    {
        Integrated = 0,
        IntelDiscrete,
        ThirdParty,
        MAX,
    }
}
