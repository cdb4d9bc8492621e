/*
 * Holds one shared static list of the four rotation action IDs, Rotate0 through Rotate270, in
 * ascending angle order.
 */
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.HotKey
{
    public static class HotKeyActionConst
    {
        public static readonly List<HotKeyActionID> IndentedKeys = new List<HotKeyActionID>
        {
            HotKeyActionID.Rotate0,
            HotKeyActionID.Rotate90,
            HotKeyActionID.Rotate180,
            HotKeyActionID.Rotate270
        };
    }
}
