/*
 * Declares two user32 calls and a private message, so a second instance can find the first by its
 * window title and ask it to show itself.
 */
using System;
using System.Runtime.InteropServices;

namespace cp.shared.utils
{
    /// <summary>
    /// user32 调用：第二个实例据窗口标题找到第一个实例并通知它显示。
    /// </summary>
    public static class WinHelper
    {
        /// <summary>
        /// 通知第一个实例显示主窗口的消息（WM_APP 段），须为常量。
        /// </summary>
        public const int WM_SHOWFIRSTINSTANCE = 0x8000 + 0x51;

        /// <summary>
        /// CharSet.Unicode selects the wide-character FindWindow; a null class name matches on the
        /// title alone.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// PostMessage queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
