/*
 * Declares a single read-write integer Id for the display setting types that implement it.
 */
namespace MIVOVEX.Service.Display
{
    public interface IBaseDisplaySetting
    {
        int Id { get; set; }
    }
}
