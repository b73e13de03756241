/*
 * Lets a form be dragged by any bound control. MouseDown saves the form position minus the screen
 * cursor, MouseMove adds that offset to the cursor, and MouseUp ends the drag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace jalvivik.shared.utils.form
{
    /// <summary>
    /// 按住绑定的控件拖动时，移动控件所在的窗体（用于无边框窗体）。
    /// </summary>
    public class DragFormHelper
    {
        Point mouseOffset;
        bool dragging;

        public void BindControl(Control control)
        {
            control.MouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    dragging = true;
                    // Form at (100,100) and cursor at (130,110) give an offset of (-30,-10), so
                    // moving the cursor to (150,120) puts the form at (120,110).
                    mouseOffset = control.FindForm().Location - (Size)Control.MousePosition;
                }
            };
            control.MouseMove += (sender, e) =>
            {
                if (dragging)
                {
                    control.FindForm().Location = Control.MousePosition + (Size)mouseOffset;
                }
            };
            control.MouseUp += (sender, e) => dragging = false;
        }
    }
}
