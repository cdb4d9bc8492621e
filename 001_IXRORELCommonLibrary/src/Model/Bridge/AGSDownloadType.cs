/*
 * Lists download kinds. Text, Dll and Binary are aliases equal to json, dll and zip, so they
 * compare and convert identically.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum AGSDownloadType
    {
        json = 0,
        version,
        dll,
        zip,
        Text = json,
        Dll = dll,
        Binary = zip,
    }
}
