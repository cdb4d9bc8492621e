/*
 * Wraps a list of PowerFeatureSettings entries in one serializable payload object.
 */
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    [Serializable]
    public class PowerFeatureSettingsPayload
    {
        public List<PowerFeatureSettings> PowerFeatureSettings { get; set; }
    }
}
