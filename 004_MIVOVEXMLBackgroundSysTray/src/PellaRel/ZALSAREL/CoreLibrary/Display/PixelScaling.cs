/*
 * Pixel scaling state of an adapter as JSON (PixelScalingData). Nearest-neighbour and integer scaling
 * are later-generation driver features (Gen11PixelScaling); the Gen9 escape interface has no such
 * function, so an adapter driven through it reports Disabled.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;
using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    public class PixelScaling
    {
        public string GetPixelScaling(LUID adapterId)
        {
            PixelScalingData data = new PixelScalingData();
            data.ScalingMode = PixelScalingMode.Disabled;
            return JsonConvert.SerializeObject(data);
        }
    }
}
