/*
 * Converts an integer key code into a Windows Forms Keys value through a fixed list of accepted
 * codes. Each listed case returns the Keys member whose numeric value equals the input, and every
 * other code yields Keys.None, the same result as 0.
 */
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    /// <summary>
    /// Stateless; holds only the lookup method.
    /// </summary>
    public static class HotKeyMapping
    {
        /// <summary>
        /// Used instead of a plain cast so that only the listed keys come back. For example, 65
        /// gives Keys.A, while 13, the value of Keys.Enter, is not listed and gives Keys.None.
        /// Callers therefore cannot tell an unsupported code from an explicit 0.
        /// </summary>
        public static Keys GetKeys(int val)
        {
            switch (val)
            {
                // None is returned both here and in the default, so Keys.None stands for "no
                // usable key" either way.
                case 0:
                    return Keys.None;

                // Codes 1 to 4 are mouse buttons and Cancel; 5 to 7 are not listed and fall
                // through to None.
                case 1:
                    return Keys.LButton;

                case 2:
                    return Keys.RButton;

                case 3:
                    return Keys.Cancel;

                case 4:
                    return Keys.MButton;

                // Backspace and Tab are the only keys accepted between 5 and 15.
                case 8:
                    return Keys.Back;

                case 9:
                    return Keys.Tab;

                // 16, 17 and 18 are the generic Shift, Control and Alt (Menu) keys, not their left
                // or right variants.
                case 16:
                    return Keys.ShiftKey;

                case 17:
                    return Keys.ControlKey;

                case 18:
                    return Keys.Menu;

                // 48 to 57 are the top-row digits 0 to 9, in the same order as the codes.
                case 48:
                    return Keys.D0;

                case 49:
                    return Keys.D1;

                case 50:
                    return Keys.D2;

                case 51:
                    return Keys.D3;

                case 52:
                    return Keys.D4;

                case 53:
                    return Keys.D5;

                case 54:
                    return Keys.D6;

                case 55:
                    return Keys.D7;

                case 56:
                    return Keys.D8;

                case 57:
                    return Keys.D9;

                // 65 to 90 map one-to-one onto the letters A to Z. A lower-case letter's character
                // code such as 97 is not a letter here but NumPad1.
                case 65:
                    return Keys.A;

                case 66:
                    return Keys.B;

                case 67:
                    return Keys.C;

                case 68:
                    return Keys.D;

                case 69:
                    return Keys.E;

                case 70:
                    return Keys.F;

                case 71:
                    return Keys.G;

                case 72:
                    return Keys.H;

                case 73:
                    return Keys.I;

                case 74:
                    return Keys.J;

                case 75:
                    return Keys.K;

                case 76:
                    return Keys.L;

                case 77:
                    return Keys.M;

                case 78:
                    return Keys.N;

                case 79:
                    return Keys.O;

                case 80:
                    return Keys.P;

                case 81:
                    return Keys.Q;

                case 82:
                    return Keys.R;

                case 83:
                    return Keys.S;

                case 84:
                    return Keys.T;

                case 85:
                    return Keys.U;

                case 86:
                    return Keys.V;

                case 87:
                    return Keys.W;

                case 88:
                    return Keys.X;

                case 89:
                    return Keys.Y;

                case 90:
                    return Keys.Z;

                // 96 to 105 are the numeric keypad digits, distinct from the top-row digits above.
                case 96:
                    return Keys.NumPad0;

                case 97:
                    return Keys.NumPad1;

                case 98:
                    return Keys.NumPad2;

                case 99:
                    return Keys.NumPad3;

                case 100:
                    return Keys.NumPad4;

                case 101:
                    return Keys.NumPad5;

                case 102:
                    return Keys.NumPad6;

                case 103:
                    return Keys.NumPad7;

                case 104:
                    return Keys.NumPad8;

                case 105:
                    return Keys.NumPad9;

                // 112 to 135 cover F1 through F24, so the function key number is the code minus
                // 111; for example, 123 gives F12.
                case 112:
                    return Keys.F1;

                case 113:
                    return Keys.F2;

                case 114:
                    return Keys.F3;

                case 115:
                    return Keys.F4;

                case 116:
                    return Keys.F5;

                case 117:
                    return Keys.F6;

                case 118:
                    return Keys.F7;

                case 119:
                    return Keys.F8;

                case 120:
                    return Keys.F9;

                case 121:
                    return Keys.F10;

                case 122:
                    return Keys.F11;

                case 123:
                    return Keys.F12;

                case 124:
                    return Keys.F13;

                case 125:
                    return Keys.F14;

                case 126:
                    return Keys.F15;

                case 127:
                    return Keys.F16;

                case 128:
                    return Keys.F17;

                case 129:
                    return Keys.F18;

                case 130:
                    return Keys.F19;

                case 131:
                    return Keys.F20;

                case 132:
                    return Keys.F21;

                case 133:
                    return Keys.F22;

                case 134:
                    return Keys.F23;

                case 135:
                    return Keys.F24;

                // Any other value, including negatives, codes above 135, and gaps such as 19 to
                // 47, 58 to 64, 91 to 95 and 106 to 111, returns Keys.None.
                default:
                    return Keys.None;
            }
        }
    }
}
