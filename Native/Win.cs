using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Native
{
    // The dealings we have with windows on the computer.
    public class Win
    {
        // Our own process, so we can leave our windows alone.
        static readonly uint myProcess = (uint) Process.GetCurrentProcess().Id;


        // Decide if a window is the one in front.
        public static bool IsInFront(IntPtr hwnd)
        {
            return GetForegroundWindow() == hwnd;
        }

        // The window in front, or zero if not known.
        public static IntPtr InFront()
        {
            return GetForegroundWindow();
        }

        // Show or hide a window.
        public static void Show(IntPtr hwnd, bool show)
        {
            // 4 shows the window without activating it.
            ShowWindow(hwnd, show ? 4 : 0); // 4 = show, 0 = hide
        }

        // Show a window if it's minimized, then bring it to the front.
        public static void BringToFront(IntPtr hwnd)
        {
            if(IsIconic(hwnd))
            {
                ShowWindow(hwnd, 9); // Restore it
            }
            // Windows may refuse the foreground switch. The result isn't checked, so callers can
            // confirm with IsInFront.
            SetForegroundWindow(hwnd);
        }

        // Find the process that a window belongs to.
        public static int OwnerOf(IntPtr hwnd)
        {
            uint processId;
            GetWindowThreadProcessId(hwnd, out processId);  // 0 if not a window
            return (int) processId;
        }

        // Make a picture of a window.
        public static Bitmap Picture(IntPtr hwnd)
        {
            // Check that the window exists and is not minimized
            RECT area;
            // Right and Bottom are the width and height here. Anything under 1 would give an empty
            // bitmap.
            if (!IsWindow(hwnd) || IsIconic(hwnd) || !GetClientRect(hwnd, out area) || (area.Right < 1) || (area.Bottom < 1)) return null;  // Make sure the window exists and isn't a program icon

            // Make a new bitmap to hold the picture
            Bitmap picture = new Bitmap(area.Right, area.Bottom, PixelFormat.Format32bppArgb);

            // Ask Windows to shoot the window into our picture
            bool worked;
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                // PrintWindow asks Windows to ask the program to paint itself in this bitmap, which works even if it's behind another window
                IntPtr dc = graphics.GetHdc();
                worked = PrintWindow(hwnd, dc, 3); // 3 asks for just the content area, with its full rendered content
                // The HDC must be released before the Graphics is disposed or the bitmap is used
                // again.
                graphics.ReleaseHdc(dc);
            }

            // If Windows couldn't take a picture of the window, return null
            if (!worked) { picture.Dispose(); return null; } // PrintWindow failed

            // Return the picture
            return picture;
        }

        // Check if a picture is a single solid color.
        public static bool IsBlank(Bitmap picture)
        {
            // Get the color of the middle pixel
            Color one = picture.GetPixel(picture.Width / 2, picture.Height / 2);
            // Comparing ARGB integers ignores the name a Color carries, which Color equality would
            // include.
            int color = one.ToArgb();

            // Look at 12 by 8 points in a grid across the whole picture, making sure they're all that same color
            for(int y = 0; y < 8; y++)  // 8 rows from top to bottom
            {
                for(int x = 0; x < 12; x++)  // 12 casts a wide net
                {
                    // x/11 and y/7 run each index from 0 to Width-1 and Height-1, so both edges
                    // are sampled. For example, with width 100, x=11 gives 99. Only these 96
                    // points are compared, so detail between them is missed.
                    if (picture.GetPixel((picture.Width-1) * x / 11, (picture.Height-1) * y / 7).ToArgb() != color)  // Compares ARGB integers, which include the color and alpha
                    {
                        return false; // Found a different color
                    }
                }
            }

            // Everywhere was this color
            return true;
        }

        // Check if a window is visible and not cloaked.
        public static bool IsShown(IntPtr hwnd)
        {
            int attr;
            // Attribute 14 is DWMWA_CLOAKED. attr is read only when the call returns 0. If the
            // query fails, a visible window still counts as shown.
            return IsWindowVisible(hwnd) && ((DwmGetWindowAttribute(hwnd, 14, out attr, 4) != 0) || (attr == 0));
        }

        // Check if a window is still underneath other windows.
        public static bool NeedsRaise(IntPtr hwnd)
        {
            IntPtr current;
            RECT area, area2;
            int count;
            uint processId;

            // Check the window still exists
            if (!IsWindow(hwnd) || !IsWindowVisible(hwnd)) return false;

            // A window that isn't topmost needs raising
            if ((GetWindowLong(hwnd, -20) & 8) == 0) return true;

            // Get info about this window
            if (!GetWindowRect(hwnd, out area)) return false;

            // Check windows above it for geometric overlap
            current = hwnd;
            // GetWindow with 3 (GW_HWNDPREV) steps to the window above, so this walks up the
            // z-order. The 500 cap bounds the walk, and any windows past it go unchecked.
            for (count = 0; count < 500; count++)
            {
                // Get the next window above and check for error
                current = GetWindow(current, 3);
                if (current == IntPtr.Zero) break; // No more

                // Skip windows of our own process.
                GetWindowThreadProcessId(current, out processId);
                // current has already moved up, so skipping a window here still moves the walk
                // forward.
                if (processId == myProcess) continue;  // Skip ourselves
                if (!IsShown(current) || IsIconic(current)) continue;  // Skip hidden and minimized windows
                // Index -20 reads the extended style, and 0x20 is WS_EX_TRANSPARENT.
                if ((GetWindowLong(current, -20) & 0x20L) != 0) continue; // Skip click-through windows, which don't really cover ours
                if (!GetWindowRect(current, out area2)) continue; // Not a window

                // Check if it overlaps
                if ((area2.Right - area2.Left >= 2) && (area2.Bottom - area2.Top >= 2) && (area2.Right > area.Left) && (area2.Left < area.Right) && (area2.Bottom > area.Top) && (area2.Top < area.Bottom)) return true;  // Skip tiny windows that are mostly invisible and rectangles that don't actually overlap
            }
            
            // Nothing overlaps it
            return false;
        }

        // Move a window to the front and make it topmost.
        public static void RaiseOnTop(IntPtr hwnd)
        {
            // new IntPtr(-1) is HWND_TOPMOST. 0x13 combines SWP_NOSIZE, SWP_NOMOVE and
            // SWP_NOACTIVATE, so the zero position and size are ignored.
            SetWindowPos(hwnd, new IntPtr(-1), 0, 0, 0, 0, 0x13); // Move the window in front of other windows, without resizing, moving, or activating it
        }

        // Find the biggest shown window owned by a process.
        public static IntPtr BiggestWindow(int processId)
        {
            IntPtr best = IntPtr.Zero;
            int bestSize = -1;
            EnumWindows(delegate(IntPtr hwnd, IntPtr unused) {
                uint owner;
                RECT area;
                GetWindowThreadProcessId(hwnd, out owner);
                // GetClientRect always reports Left and Top as 0, so Right*Bottom is the area.
                // bestSize starts at -1, so even a zero-area shown window can win. On a tie the
                // earlier window is kept, and if nothing matches the result is zero.
                if (((int) owner == processId) && IsShown(hwnd) && GetClientRect(hwnd, out area) && (area.Right * area.Bottom > bestSize))
                {
                    bestSize = area.Right * area.Bottom;
                    best = hwnd;
                }
                // Returning true keeps enumeration going over every top-level window.
                return true;
            }, IntPtr.Zero);
            return best;
        }

        // Get the content area of a window.
        public static int[] ClientArea(IntPtr hwnd)
        {
            POINT p;
            RECT a;
            if (!IsWindow(hwnd)) return null;  // Error
            p = new POINT();
            // The point starts at (0,0), the client origin, and ClientToScreen turns it into
            // screen coordinates. The result is null for a non-window, empty when minimized or on
            // failure, and otherwise {x, y, width, height}. For example, an origin at (100,50)
            // with an 800x600 area gives {100,50,800,600}.
            if (IsIconic(hwnd) || !GetClientRect(hwnd, out a) || !ClientToScreen(hwnd, ref p)) return new int[] {}; // Not on the screen right now
            return new int[] { p.X, p.Y, a.Right, a.Bottom };  // Found the client area
        }


        // Functions in user32.dll we use to check the window geometry.
        delegate bool EachWindow(IntPtr hwnd, IntPtr unused);
        [StructLayout(LayoutKind.Sequential)] public struct POINT { public int X; public int Y; }
        [StructLayout(LayoutKind.Sequential)] public struct RECT { public int Left; public int Top; public int Right; public int Bottom; }
        [DllImport("user32.dll")] static extern bool GetClientRect(IntPtr hwnd, out RECT rect);
        [DllImport("user32.dll")] static extern bool ClientToScreen(IntPtr hwnd, ref POINT point);

        // Functions in user32.dll we use to manage the windows.
        [DllImport("user32.dll")] static extern bool IsWindow(IntPtr hwnd);
        [DllImport("user32.dll")] static extern bool IsIconic(IntPtr hwnd);
        [DllImport("user32.dll")] static extern bool PrintWindow(IntPtr hwnd, IntPtr hdc, uint flags);
        [DllImport("user32.dll")] static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")] static extern bool SetForegroundWindow(IntPtr hwnd);
        [DllImport("user32.dll")] static extern bool ShowWindow(IntPtr hwnd, int how);
        [DllImport("user32.dll")] static extern bool IsWindowVisible(IntPtr hwnd);
        [DllImport("dwmapi.dll")] static extern int DwmGetWindowAttribute(IntPtr hwnd, int attribute, out int value, int size);
        [DllImport("user32.dll")] static extern IntPtr GetWindow(IntPtr hwnd, uint command);
        [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);
        [DllImport("user32.dll")] static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")] static extern bool SetWindowPos(IntPtr hwnd, IntPtr after, int x, int y, int cx, int cy, uint flags);
        [DllImport("user32.dll")] static extern bool EnumWindows(EachWindow each, IntPtr unused);
        [DllImport("user32.dll")] static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);
    }
}
