/*
 * Turns a WPF Key into the character it would type on this machine. The key is converted to a
 * Win32 virtual-key code and then to a scan code. The calling thread's current keyboard state is
 * read, and ToUnicode translates all three with the active keyboard layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF.Helper
{
    public static class KeyHelper
    {
        private enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0
        }

        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr, SizeParamIndex = 4)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Returns the character the key produces with the current keyboard layout and state, else null.
        /// </summary>
        public static char? GetCharFromKey(Key key)
        {
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // One byte per virtual key (256 in all) lets ToUnicode see which modifiers are down,
            // so Shift, Caps Lock or AltGr change the character returned.
            var keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            // Capacity 2 is passed as the buffer length, so ToUnicode writes at most two UTF-16
            // units.
            var stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            // ToUnicode returns how many characters it wrote; only the first is returned. A
            // negative result (a dead key) or 0 (the key makes no character) gives null.
            if (result == 1 || result == 2)
            {
                return stringBuilder[0];
            }
            return null;
        }
    }
}
