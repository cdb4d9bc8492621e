/*
 * Base for the bridge payloads, giving each subclass a Log flag and an adapter identifier.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
  public class BaseBridgeModel
  {
    public bool Log { get; set; }

    public LUIDPayload AdapterID { get; set; }
  }
}
