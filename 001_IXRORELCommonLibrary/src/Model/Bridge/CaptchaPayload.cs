/*
 * Carries a captcha code with its alphabet, and a reply holding a single bool status.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class CaptchaPayload
  {
    public string Code { get; set; }
    public string Alphabet { get; set; }
  }

  [Serializable]
  public class CaptchaReturnPayload
  {
    public bool Status { get; set; }
  }
}
