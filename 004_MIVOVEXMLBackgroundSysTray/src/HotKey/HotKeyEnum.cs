/*
 * Holds a Keys value and its enum name as text; IValue is set separately and starts at 0.
 */
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    public class HotKeyEnum
    {
        public HotKeyEnum(Keys keys)
        {
            Value = keys;
        }

        public int IValue { get; set; }
        public Keys Value { get; set; }
        public string StrValue { get { return Value.ToString(); } }
    }
}
