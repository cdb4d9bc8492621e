using System;

namespace MIVOVEX.Core.Util
{
    /// <summary>
    /// A pair of values (Item1, Item2), equal to another pair with equal items.
    /// </summary>
    public class CustomTuple<T1, T2> : Tuple<T1, T2>
    {
        public CustomTuple(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
