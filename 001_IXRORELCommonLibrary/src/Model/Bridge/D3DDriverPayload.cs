/*
 * Two bridge payloads with an identical shape, each adding one bool Status to the base model.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
  public class D3DDriverPayload : BaseBridgeModel
  {
    public bool Status { get; set; }
  }

  public class D3DDeleteDriverPayload : BaseBridgeModel
  {
    public bool Status { get; set; }
  }
}
