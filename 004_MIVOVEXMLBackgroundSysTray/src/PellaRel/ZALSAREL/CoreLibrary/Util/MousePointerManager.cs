using System.Drawing;
using System.Windows.Forms;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    /// <summary>
    /// Keeps the mouse pointer where it was across a display change (a scaling change may move it).
    /// </summary>
    public class MousePointerManager
    {
        private readonly Point _savedPosition;

        public MousePointerManager()
        {
            _savedPosition = Cursor.Position;
        }

        public void RestoreCursorPosition()
        {
            Cursor.Position = _savedPosition;
        }
    }
}
