using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Support
{
    public static class SupportConstants
    {
        /// <summary>
        /// Whole codes that the captcha may show instead of random letters.
        /// </summary>
        public static readonly IList<string> CaptchaEasterEggs = new List<string> { "PIXEL", "VSYNC", "SHADER", "GAMMA", "FRAME" };
    }
}
