/*
 * Declares the user32 calls and message id used to register, unregister and recognise a
 * system-wide hotkey for a window.
 */
namespace ConjureApplication
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Input;
    using System.Windows.Forms;

    internal class HotKeyWinApi
    {
        /// <summary>
        /// Windows posts this message to the registering window when its hotkey is pressed.
        /// </summary>
        public const int WmHotKey = 0x0312;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
