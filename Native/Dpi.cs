/*
 * Declares the Win32 user32 SetProcessDPIAware call, which marks the current process as DPI-aware.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Security.Permissions;

namespace Native
{
    public class Dpi
    {
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();
    }
}
