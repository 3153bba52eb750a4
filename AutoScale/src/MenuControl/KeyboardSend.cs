/*
 * Sends synthetic key presses and releases to Windows.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AutoScale.MenuControl
{
    /// <summary>
    /// 模拟按键（user32 keybd_event，仅 Windows）
    /// </summary>
    public static class KeyboardSend
    {
        private const int KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        public static void KeyDown(Keys key)
        {
            // Only the low byte of Keys is sent, so modifier flags such as Keys.Shift combined
            // into the value are dropped.
            keybd_event((byte)key, 0, 0, 0);
        }

        public static void KeyUp(Keys key)
        {
            keybd_event((byte)key, 0, KEYEVENTF_KEYUP, 0);
        }
    }
}
