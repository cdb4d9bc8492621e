/*
 * Chooses the default server (0) or a custom server (1) for a stream.
 */
namespace IXROREL.CommonLibrary.Model.Capture
{

    public enum TypeofStream
    {
        DefaultServer = 0,
        CustomServer,
    }
}
