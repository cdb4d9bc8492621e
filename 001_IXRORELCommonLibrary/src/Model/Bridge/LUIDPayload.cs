using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// Locally unique id of a graphics adapter. Two payloads with the same parts name the same
  /// adapter, so equality compares the parts rather than the references.
  /// </summary>
  [Serializable]
  public class LUIDPayload
  {
    public uint LowPart { get; set; }

    public uint HighPart { get; set; }

    public override bool Equals(object obj) => obj is LUIDPayload other && other.LowPart == LowPart && other.HighPart == HighPart;

    public override int GetHashCode() => unchecked((int)(LowPart ^ (HighPart << 16)));

    public static bool operator ==(LUIDPayload left, LUIDPayload right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(LUIDPayload left, LUIDPayload right) => !(left == right);
  }
}
