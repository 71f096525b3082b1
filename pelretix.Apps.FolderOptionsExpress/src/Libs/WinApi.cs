/*
 * Declares the two Win32 calls, with only the constants they are used with, for announcing changed
 * settings to other programs. SendMessageTimeout can deliver WM_SETTINGCHANGE with
 * SMTO_ABORTIFHUNG, so a hung receiver is skipped once the timeout ends instead of blocking the
 * sender. SHChangeNotify tells the shell that items or associations changed; SHCNF_FLUSH makes it
 * return only after the notification is handled.
 */
using System;
using System.Runtime.InteropServices;

namespace pelretix.Libs.WinApi
{
    /// <summary>
    /// Declarations of user32.dll.
    /// </summary>
    public static class User32
    {
        public const uint WM_SETTINGCHANGE = 0x001A;

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_ABORTIFHUNG = 0x0002,
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, UIntPtr wParam, int lParam, SendMessageTimeoutFlags fuFlags, uint uTimeout, ref UIntPtr lpdwResult);
    }

    /// <summary>
    /// Declarations of shell32.dll.
    /// </summary>
    public static class Shell32
    {
        public enum HChangeNotifyEventID : int
        {
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
        }

        [Flags]
        public enum HChangeNotifyFlags : uint
        {
            SHCNF_IDLIST = 0x0000,
            SHCNF_FLUSH = 0x1000,
        }

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);
    }
}
