/*
 * Base form for dialogs: it centres each one on its owner and keeps it out of the taskbar.
 */
using System.Windows.Forms;

namespace jalvivik.client.controls.ui
{
    /// <summary>
    /// 对话框基类（注册窗口等由此派生）。
    /// </summary>
    public class AsyncBaseDialog : Form
    {
        public AsyncBaseDialog()
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
        }
    }
}
