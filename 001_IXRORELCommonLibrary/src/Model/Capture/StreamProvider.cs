/*
 * Streaming providers: Twitch is 0 and any other provider is 1.
 */
namespace IXROREL.CommonLibrary.Model.Capture
{

    public enum StreamProvider
    {
        Twitch = 0,
        Other,
    }
}
