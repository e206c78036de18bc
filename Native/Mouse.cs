/*
 * Exposes Win32 GetAsyncKeyState for polling key or button state.
 */
using System.Runtime.InteropServices;

namespace Native
{
    public class Mouse
    {
        /// <summary>
        /// A negative result means the key is down now.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(int key);
    }
}
