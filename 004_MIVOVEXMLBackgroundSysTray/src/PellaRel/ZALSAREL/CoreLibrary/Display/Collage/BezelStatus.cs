/*
 * Holds a display's four bezel edges, the current values and their maximums, plus two status
 * bytes. Two pairs of properties give a second name to the left and top fields.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
  /// <summary>
  /// Do not change order of fields
  /// </summary>
  public struct BezelStatus
  {
    /// <summary>
    /// The two bytes come before the ints, so moving them changes the offset of every edge field.
    /// </summary>
    public byte bBezelStatus;
    public byte bUsesMax;
    public int bezelLeft;
    public int bezelTop;
    public int bezelRight;
    public int bezelBottom;
    public int bezelLeftMax;
    public int bezelTopMax;
    public int bezelRightMax;
    public int bezelBottomMax;

    /// <summary>
    /// Reads and writes bezelLeft directly, and bezelValue1 does the same for bezelTop; right and
    /// bottom have no such alias.
    /// </summary>
    public int bezelValue0
    {
      get
      {
        return this.bezelLeft;
      }
      set
      {
        this.bezelLeft = value;
      }
    }

    public int bezelValue0Max
    {
      get
      {
        return this.bezelLeftMax;
      }
      set
      {
        this.bezelLeftMax = value;
      }
    }

    public int bezelValue1
    {
      get
      {
        return this.bezelTop;
      }
      set
      {
        this.bezelTop = value;
      }
    }

    public int bezelValue1Max
    {
      get
      {
        return this.bezelTopMax;
      }
      set
      {
        this.bezelTopMax = value;
      }
    }
  }
}
