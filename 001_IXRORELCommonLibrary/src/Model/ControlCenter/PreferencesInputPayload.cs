/*
 * Carries a general preference request whose value is typed object, so each PreferenceGeneralType
 * can send its own shape, plus the lock display answer.
 */
using System;
using IXROREL.CommonLibrary.Model.Bridge;

namespace IXROREL.CommonLibrary.Model.ControlCenter
{
  [Serializable]
  public class PreferencesInputPayload
  {
    public PreferenceGeneralType Type { get; set; }
    public object LockDisplayInputPayloadValue { get; set; }
  }

  [Serializable]
  public class LockDisplayResultPayload
  {
    public bool Supported { get; set; }
    public bool Enabled { get; set; }
    public bool Success { get; set; }
  }
}
