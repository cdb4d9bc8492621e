/*
 * Translates an integer key code into a System.Windows.Forms.Keys value through a single switch
 * that keeps no state. Supported codes are the pointer buttons and Cancel, Back, Tab, the three
 * modifier keys, the top-row and number-pad digits, the letters A to Z, and F1 to F24. Each maps
 * to the Keys member with the same numeric value. Every other int, and also 0, comes back as
 * Keys.None, so a None result means either an explicit zero or an unsupported code.
 */
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    public static class HotkeyMapping
    {
        /// <summary>
        /// Returns Windows Form Key Value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static System.Windows.Forms.Keys GetKeys(int val)
        {
            // Each case returns the Keys member whose numeric value equals val, so for a listed
            // code the result is just val typed as Keys; no arithmetic or range check is involved.
            switch (val)
            {

                // 0 maps to None exactly as an unlisted code does, so callers cannot use the
                // result to tell a zero input from an unsupported one.
                case 0:
                    return System.Windows.Forms.Keys.None;

                // Mouse Buttons
                case 1:
                    // Codes 1 to 4 cover the pointer buttons and Cancel; 5, 6 and 7 have no case
                    // and return None.
                    return System.Windows.Forms.Keys.LButton;

                case 2:
                    return System.Windows.Forms.Keys.RButton;

                case 3:
                    return System.Windows.Forms.Keys.Cancel;

                case 4:
                    return System.Windows.Forms.Keys.MButton;

                // Back and Tab are the only codes mapped between 5 and 15, and every other code in
                // that range returns None; no case anywhere returns Keys.Enter, Keys.Escape or
                // Keys.Space.
                case 8:
                    return System.Windows.Forms.Keys.Back;


                case 9:
                    return System.Windows.Forms.Keys.Tab;


                // Only the side-neutral ShiftKey, ControlKey and Menu values are listed; left and
                // right variants such as Keys.LShiftKey have no case and come back as None.
                case 16:
                    return System.Windows.Forms.Keys.ShiftKey;

                case 17:
                    return System.Windows.Forms.Keys.ControlKey;

                case 18:
                    return System.Windows.Forms.Keys.Menu;

                // Regular 0-9 keys
                case 48:
                    // 48 to 57 run in order, so 52 returns D4, while 58 to 64 are unlisted and
                    // give None.
                    return System.Windows.Forms.Keys.D0;

                case 49:
                    return System.Windows.Forms.Keys.D1;

                case 50:
                    return System.Windows.Forms.Keys.D2;
                case 51:
                    return System.Windows.Forms.Keys.D3;

                case 52:
                    return System.Windows.Forms.Keys.D4;

                case 53:
                    return System.Windows.Forms.Keys.D5;

                case 54:
                    return System.Windows.Forms.Keys.D6;

                case 55:
                    return System.Windows.Forms.Keys.D7;

                case 56:
                    return System.Windows.Forms.Keys.D8;

                case 57:
                    return System.Windows.Forms.Keys.D9;


                // These are letters A-Z
                case 65:
                    // 65 to 90 give A to Z in alphabetical order: 65 is A, 77 is M and 90 is Z.
                    return System.Windows.Forms.Keys.A;

                case 66:
                    return System.Windows.Forms.Keys.B;

                case 67:
                    return System.Windows.Forms.Keys.C;

                case 68:
                    return System.Windows.Forms.Keys.D;

                case 69:
                    return System.Windows.Forms.Keys.E;

                case 70:
                    return System.Windows.Forms.Keys.F;

                case 71:
                    return System.Windows.Forms.Keys.G;

                case 72:
                    return System.Windows.Forms.Keys.H;

                case 73:
                    return System.Windows.Forms.Keys.I;

                case 74:
                    return System.Windows.Forms.Keys.J;

                case 75:
                    return System.Windows.Forms.Keys.K;

                case 76:
                    return System.Windows.Forms.Keys.L;

                case 77:
                    return System.Windows.Forms.Keys.M;

                case 78:
                    return System.Windows.Forms.Keys.N;

                case 79:
                    return System.Windows.Forms.Keys.O;

                case 80:
                    return System.Windows.Forms.Keys.P;

                case 81:
                    return System.Windows.Forms.Keys.Q;

                case 82:
                    return System.Windows.Forms.Keys.R;

                case 83:
                    return System.Windows.Forms.Keys.S;

                case 84:
                    return System.Windows.Forms.Keys.T;

                case 85:
                    return System.Windows.Forms.Keys.U;

                case 86:
                    return System.Windows.Forms.Keys.V;

                case 87:
                    return System.Windows.Forms.Keys.W;

                case 88:
                    return System.Windows.Forms.Keys.X;

                case 89:
                    return System.Windows.Forms.Keys.Y;

                case 90:
                    return System.Windows.Forms.Keys.Z;

                case 96:
                    // Number-pad digits 96 to 105 stay separate from the top-row digits, so 96
                    // gives NumPad0, not D0; 91 to 95 and 106 to 111 return None.
                    return System.Windows.Forms.Keys.NumPad0;

                case 97:
                    return System.Windows.Forms.Keys.NumPad1;

                case 98:
                    return System.Windows.Forms.Keys.NumPad2;
                case 99:
                    return System.Windows.Forms.Keys.NumPad3;

                case 100:
                    return System.Windows.Forms.Keys.NumPad4;

                case 101:
                    return System.Windows.Forms.Keys.NumPad5;

                case 102:
                    return System.Windows.Forms.Keys.NumPad6;

                case 103:
                    return System.Windows.Forms.Keys.NumPad7;

                case 104:
                    return System.Windows.Forms.Keys.NumPad8;

                case 105:
                    return System.Windows.Forms.Keys.NumPad9;

                // F1-F24 keys
                case 112:
                    // 112 to 135 give F1 to F24, with Fn at 111 + n; for example, 123 gives F12.
                    return System.Windows.Forms.Keys.F1;

                case 113:
                    return System.Windows.Forms.Keys.F2;

                case 114:
                    return System.Windows.Forms.Keys.F3;

                case 115:
                    return System.Windows.Forms.Keys.F4;

                case 116:
                    return System.Windows.Forms.Keys.F5;

                case 117:
                    return System.Windows.Forms.Keys.F6;

                case 118:
                    return System.Windows.Forms.Keys.F7;

                case 119:
                    return System.Windows.Forms.Keys.F8;

                case 120:
                    return System.Windows.Forms.Keys.F9;

                case 121:
                    return System.Windows.Forms.Keys.F10;

                case 122:
                    return System.Windows.Forms.Keys.F11;

                case 123:
                    return System.Windows.Forms.Keys.F12;

                case 124:
                    return System.Windows.Forms.Keys.F13;

                case 125:
                    return System.Windows.Forms.Keys.F14;

                case 126:
                    return System.Windows.Forms.Keys.F15;

                case 127:
                    return System.Windows.Forms.Keys.F16;

                case 128:
                    return System.Windows.Forms.Keys.F17;

                case 129:
                    return System.Windows.Forms.Keys.F18;

                case 130:
                    return System.Windows.Forms.Keys.F19;

                case 131:
                    return System.Windows.Forms.Keys.F20;

                case 132:
                    return System.Windows.Forms.Keys.F21;

                case 133:
                    return System.Windows.Forms.Keys.F22;

                case 134:
                    return System.Windows.Forms.Keys.F23;

                case 135:
                    return System.Windows.Forms.Keys.F24;

                // Any other value, negatives and values above 135 included, returns None instead
                // of throwing, so the method returns normally for every int.
                default:
                    return System.Windows.Forms.Keys.None;
            }

        }


    }
}
