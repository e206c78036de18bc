/*
 * Captures a screen rectangle while keeping the program's own overlay windows out of the picture.
 * Capture copies the desktop first, and stops there when there are no overlays. Otherwise it finds
 * the window under the area's center and asks WindowPicture for a Windows.Graphics.Capture frame
 * of it. One cached Session, guarded by gate, serves those requests; the cleanup timer disposes it
 * after about 3 seconds without use. If no frame arrives, CaptureExcluding retries with a display
 * affinity set on the overlays. If that also fails, the overlay rectangles are blacked out.
 * LastPath and LastError record which path was taken and why.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Graphics.Imaging;

public static class RecordingCapture
{
    /// <summary>
    /// Guards session and the shared device across WindowPicture, Stop and the cleanup timer's
    /// thread pool callbacks.
    /// </summary>
    static readonly object gate = new object();
    static IDirect3DDevice device;

    /// <summary>
    /// Owns one window's capture item, frame pool and capture session. It also keeps a copy of the
    /// last good frame, so callers can get an image even when no new frame is waiting.
    /// </summary>
    sealed class Session : IDisposable
    {
        public IntPtr Window;
        public DateTime UsedAt;
        GraphicsCaptureItem item;
        Direct3D11CaptureFramePool pool;
        GraphicsCaptureSession capture;
        int width, height;
        Bitmap latest;

        /// <summary>
        /// Creates the shared device only on first use; callers reach this only while holding gate.
        /// If anything fails after the pool exists, the partial session is disposed before the
        /// exception is rethrown.
        /// </summary>
        public Session(IntPtr window)
        {
            Window = window;
            item = CreateItem(window);
            if (device == null) device = CreateDevice();
            width = item.Size.Width;
            height = item.Size.Height;
            pool = Direct3D11CaptureFramePool.CreateFreeThreaded(device,
                DirectXPixelFormat.B8G8R8A8UIntNormalized, 2, item.Size);
            try
            {
                capture = pool.CreateCaptureSession(item);
                capture.IsCursorCaptureEnabled = false;
                // A failure setting the border flag is swallowed so capture still starts.
                try { capture.IsBorderRequired = false; } catch { }
                capture.StartCapture();
                // Counts only sessions whose capture actually started.
                SessionCount++;
            }
            catch { Dispose(); throw; }
        }

        /// <summary>
        /// Returns a new bitmap that the caller must dispose, or null. Stamping UsedAt keeps the
        /// cleanup timer from disposing this session while it is in use.
        /// </summary>
        public Bitmap Picture()
        {
            UsedAt = DateTime.UtcNow;
            Direct3D11CaptureFrame frame = null;
            var watch = Stopwatch.StartNew();
            // Polls for up to 160 ms in 2 ms steps. Once a cached frame exists, it returns a clone
            // of it at once instead of waiting.
            while (frame == null && watch.ElapsedMilliseconds < 160)
            {
                frame = pool.TryGetNextFrame();
                if (frame == null && latest != null) return (Bitmap)latest.Clone();
                if (frame == null) Thread.Sleep(2);
            }
            if (frame == null) return null;
            // Never show a frame that is seconds old.
            while (true)
            {
                var newer = pool.TryGetNextFrame();
                if (newer == null) break;
                frame.Dispose();
                frame = newer;
            }
            try
            {
                var size = frame.ContentSize;
                // After a resize, the pool is recreated at the new size and the cache is dropped.
                // This call then returns null, and WindowPicture reports that as no frame in time.
                if (size.Width != width || size.Height != height)
                {
                    width = size.Width; height = size.Height;
                    if (latest != null) { latest.Dispose(); latest = null; }
                    pool.Recreate(device, DirectXPixelFormat.B8G8R8A8UIntNormalized, 2, size);
                    return null;
                }
                var bitmap = SoftwareBitmap.CreateCopyFromSurfaceAsync(frame.Surface).AsTask().GetAwaiter().GetResult();
                using (bitmap)
                {
                    // Four bytes per pixel, matching the B8G8R8A8 pool format and the 32-bit
                    // premultiplied bitmap it is copied into.
                    var bytes = new byte[bitmap.PixelWidth * bitmap.PixelHeight * 4];
                    bitmap.CopyToBuffer(bytes.AsBuffer());
                    var image = new Bitmap(bitmap.PixelWidth, bitmap.PixelHeight, PixelFormat.Format32bppPArgb);
                    var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                        ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
                    try { Marshal.Copy(bytes, 0, data.Scan0, bytes.Length); }
                    finally { image.UnlockBits(data); }
                    if (latest != null) latest.Dispose();
                    // The cache keeps its own clone, so the caller may dispose the returned image
                    // freely.
                    latest = (Bitmap)image.Clone();
                    return image;
                }
            }
            finally { frame.Dispose(); }
        }

        /// <summary>
        /// Each field is nulled after disposal, so calling Dispose twice is harmless.
        /// </summary>
        public void Dispose()
        {
            if (capture != null) { capture.Dispose(); capture = null; }
            if (pool != null) { pool.Dispose(); pool = null; }
            if (latest != null) { latest.Dispose(); latest = null; }
        }
    }

    static Session session;
    /// <summary>
    /// Runs every second, starting after one second. It disposes the session once it has gone
    /// unused for more than 3 seconds, freeing the capture until the next request creates it again.
    /// </summary>
    static readonly Timer cleanup = new Timer(delegate
    {
        lock (gate)
        {
            if (session != null && (DateTime.UtcNow - session.UsedAt).TotalSeconds > 3)
            {
                session.Dispose();
                session = null;
            }
        }
    }, null, 1000, 1000);

    /// <summary>
    /// Releases the capture immediately instead of waiting for the idle timeout.
    /// </summary>
    public static void Stop()
    {
        lock (gate)
        {
            if (session != null) { session.Dispose(); session = null; }
        }
    }
    /// <summary>
    /// Which route the last Capture produced: Desktop, Excluded from capture, Masked fallback or
    /// Window graphics capture.
    /// </summary>
    public static string LastPath { get; private set; }
    public static string LastError { get; private set; }
    public static int SessionCount { get; private set; }
    /// <summary>
    /// When set, WindowPicture returns null at once, which sends Capture to the exclusion or
    /// masking paths.
    /// </summary>
    public static bool ForceFallback;

    [StructLayout(LayoutKind.Sequential)]
    struct Rect { public int Left, Top, Right, Bottom; public Rectangle Bounds { get { return Rectangle.FromLTRB(Left, Top, Right, Bottom); } } }
    delegate bool WindowProc(IntPtr window, IntPtr data);

    [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr window, out Rect rect);
    [DllImport("dwmapi.dll")] static extern int DwmGetWindowAttribute(IntPtr window, int attribute, out Rect rect, int size);
    [DllImport("user32.dll")] static extern IntPtr GetForegroundWindow();
    [DllImport("user32.dll")] static extern bool IsWindowVisible(IntPtr window);
    [DllImport("user32.dll")] static extern bool IsIconic(IntPtr window);
    [DllImport("user32.dll")] static extern uint GetWindowThreadProcessId(IntPtr window, out uint process);
    [DllImport("user32.dll")] static extern bool EnumWindows(WindowProc callback, IntPtr data);
    [DllImport("user32.dll")] static extern bool PrintWindow(IntPtr window, IntPtr dc, uint flags);
    [DllImport("user32.dll")] static extern bool SetWindowDisplayAffinity(IntPtr window, uint affinity);
    [DllImport("d3d11.dll")] static extern int D3D11CreateDevice(IntPtr adapter, int driver, IntPtr software, uint flags, IntPtr levels, uint count, uint version, out IntPtr device, out int feature, out IntPtr context);
    [DllImport("d3d11.dll")] static extern int CreateDirect3D11DeviceFromDXGIDevice(IntPtr dxgi, out IntPtr device);
    [DllImport("combase.dll", CharSet = CharSet.Unicode)] static extern int WindowsCreateString([MarshalAs(UnmanagedType.LPWStr)] string value, int length, out IntPtr text);
    [DllImport("combase.dll")] static extern int WindowsDeleteString(IntPtr text);
    [DllImport("combase.dll")] static extern int RoGetActivationFactory(IntPtr name, ref Guid iid, out IntPtr factory);

    /// <summary>
    /// Carries the same GUID that CreateItem passes to RoGetActivationFactory, so the returned
    /// factory can be cast to this interface.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3628e81b-3cac-4c60-b7f4-23ce0e0c3356")]
    interface ItemFactory
    {
        [PreserveSig] int CreateForWindow(IntPtr window, ref Guid iid, out IntPtr item);
        [PreserveSig] int CreateForMonitor(IntPtr monitor, ref Guid iid, out IntPtr item);
    }

    /// <summary>
    /// Tries DWM attribute 9 first and falls back to GetWindowRect when that call returns a nonzero
    /// HRESULT. Returns Rectangle.Empty if both fail, and an empty rectangle contains no point.
    /// </summary>
    static Rectangle WindowBounds(IntPtr window)
    {
        Rect rect;
        if (DwmGetWindowAttribute(window, 9, out rect, Marshal.SizeOf(typeof(Rect))) != 0 && !GetWindowRect(window, out rect)) return Rectangle.Empty;
        return rect.Bounds;
    }

    /// <summary>
    /// Skips this process's own windows, which include the overlays, and hidden or minimized
    /// windows. The window must contain the area's center: for an area at (100,100) sized 200×50,
    /// that is (200,125).
    /// </summary>
    static bool Eligible(IntPtr window, Rectangle area)
    {
        uint process;
        GetWindowThreadProcessId(window, out process);
        if ((int)process == Process.GetCurrentProcess().Id) return false;
        if (!IsWindowVisible(window) || IsIconic(window)) return false;
        return WindowBounds(window).Contains(new Point(area.Left + area.Width / 2, area.Top + area.Height / 2));
    }

    /// <summary>
    /// The foreground window wins if eligible. Otherwise EnumWindows walks top-level windows, and
    /// returning false stops at the first eligible one. IntPtr.Zero means none was found.
    /// </summary>
    static IntPtr SourceWindow(Rectangle area)
    {
        IntPtr foreground = GetForegroundWindow();
        if (Eligible(foreground, area)) return foreground;
        IntPtr source = IntPtr.Zero;
        EnumWindows(delegate(IntPtr candidate, IntPtr data)
        {
            if (!Eligible(candidate, area)) return true;
            source = candidate;
            return false;
        }, IntPtr.Zero);
        return source;
    }

    static IDirect3DDevice CreateDevice()
    {
        IntPtr deviceHandle = IntPtr.Zero, context = IntPtr.Zero, dxgiDevice = IntPtr.Zero, winrtDevice = IntPtr.Zero;
        try
        {
            int feature;
            // Any failing HRESULT throws, and the finally block still releases whatever pointers
            // were already obtained.
            Marshal.ThrowExceptionForHR(D3D11CreateDevice(IntPtr.Zero, 1, IntPtr.Zero, 0x20, IntPtr.Zero, 0, 7,
                out deviceHandle, out feature, out context));
            var dxgiGuid = new Guid("54ec77fa-1377-44e6-8c32-88fd5f44c84c");
            Marshal.ThrowExceptionForHR(Marshal.QueryInterface(deviceHandle, ref dxgiGuid, out dxgiDevice));
            Marshal.ThrowExceptionForHR(CreateDirect3D11DeviceFromDXGIDevice(dxgiDevice, out winrtDevice));
            // The runtime wrapper holds its own reference, so the raw pointers can all be released
            // in finally.
            return (IDirect3DDevice)Marshal.GetObjectForIUnknown(winrtDevice);
        }
        finally
        {
            foreach (var handle in new[] { winrtDevice, dxgiDevice, context, deviceHandle })
                if (handle != IntPtr.Zero) Marshal.Release(handle);
        }
    }

    /// <summary>
    /// Builds an HSTRING for the class name, gets its activation factory through ItemFactory and
    /// creates an item for the window. The handle-based references and the string are freed in
    /// finally, whether or not creation succeeded.
    /// </summary>
    static GraphicsCaptureItem CreateItem(IntPtr window)
    {
        IntPtr name = IntPtr.Zero, factoryHandle = IntPtr.Zero, itemHandle = IntPtr.Zero;
        try
        {
            const string className = "Windows.Graphics.Capture.GraphicsCaptureItem";
            Marshal.ThrowExceptionForHR(WindowsCreateString(className, className.Length, out name));
            var factoryGuid = new Guid("3628e81b-3cac-4c60-b7f4-23ce0e0c3356");
            Marshal.ThrowExceptionForHR(RoGetActivationFactory(name, ref factoryGuid, out factoryHandle));
            var itemGuid = new Guid("79c3f95b-31f7-4ec2-a464-632ef5d30760");
            Marshal.ThrowExceptionForHR(((ItemFactory)Marshal.GetObjectForIUnknown(factoryHandle))
                .CreateForWindow(window, ref itemGuid, out itemHandle));
            return (GraphicsCaptureItem)Marshal.GetObjectForIUnknown(itemHandle);
        }
        finally
        {
            if (itemHandle != IntPtr.Zero) Marshal.Release(itemHandle);
            if (factoryHandle != IntPtr.Zero) Marshal.Release(factoryHandle);
            if (name != IntPtr.Zero) WindowsDeleteString(name);
        }
    }

    /// <summary>
    /// Reuses the session when it already targets this window, and otherwise replaces it. Any
    /// exception is recorded in LastError and drops the session, so the next call starts fresh.
    /// </summary>
    static Bitmap WindowPicture(IntPtr window)
    {
        lock (gate)
        {
            LastError = null;
            if (ForceFallback) { LastError = "fallback forced"; return null; }
            try
            {
                if (session == null || session.Window != window)
                {
                    if (session != null) session.Dispose();
                    session = null;
                    session = new Session(window);
                }
                var picture = session.Picture();
                if (picture == null) LastError = "no frame from the window in time";
                return picture;
            }
            catch (Exception exception)
            {
                LastError = exception.GetType().Name + ": " + exception.Message;
                if (session != null) { session.Dispose(); session = null; }
                return null;
            }
        }
    }

    /// <summary>
    /// Serializes CaptureExcluding so overlapping calls cannot change the same overlays' affinity
    /// at once.
    /// </summary>
    static readonly object excludeGate = new object();
    static Bitmap CaptureExcluding(Rectangle area, IntPtr[] overlays)
    {
        lock (excludeGate)
        {
        var excluded = new List<IntPtr>();
        try
        {
            foreach (var overlay in overlays)
                if (SetWindowDisplayAffinity(overlay, 0x11)) excluded.Add(overlay);
            if (excluded.Count != overlays.Length) return null;
            // Gives the new affinity a moment to take effect before the screen is copied.
            Thread.Sleep(50);
            var image = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb);
            try
            {
                using (var graphics = Graphics.FromImage(image))
                    graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                return image;
            }
            catch { image.Dispose(); return null; }
        }
        catch { return null; }
        finally
        {
            foreach (var overlay in excluded) SetWindowDisplayAffinity(overlay, 0);
        }
        }
    }

    // Copy the area from the screen. Parts covered by overlay windows are blacked out
    // and, where possible, filled from a capture of the window under the area.
    public static Bitmap Capture(Rectangle area, IntPtr[] overlays)
    {
        // The caller owns the returned bitmap. On an exception it is disposed and the exception
        // propagates.
        var output = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb);
        try
        {
            using (var graphics = Graphics.FromImage(output))
                graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
            LastPath = "Desktop";
            if (overlays == null || overlays.Length == 0) return output;

            IntPtr source = SourceWindow(area);
            Bitmap window = null;
            Rectangle bounds = Rectangle.Empty;
            if (source != IntPtr.Zero)
            {
                bounds = WindowBounds(source);
                window = WindowPicture(source);
            }
            else LastError = "no window found under the area";
            // With no window frame, the exclusion capture replaces the desktop copy when it
            // succeeds. Otherwise the code falls through to masking with window still null.
            if (window == null)
            {
                var excluded = CaptureExcluding(area, overlays);
                if (excluded != null)
                {
                    output.Dispose();
                    LastPath = "Excluded from capture";
                    return excluded;
                }
            }
            // A using block over a null window is allowed and simply disposes nothing.
            using (window)
            using (var graphics = Graphics.FromImage(output))
            {
                LastPath = window == null ? "Masked fallback" : "Window graphics capture";
                foreach (var overlay in overlays)
                {
                    Rect rect;
                    if (!GetWindowRect(overlay, out rect)) continue;
                    // Each overlay's part inside the area is blacked out first, so it is hidden
                    // even when no window pixels can cover it.
                    var hole = Rectangle.Intersect(area, rect.Bounds);
                    if (hole.IsEmpty) continue;
                    var destination = new Rectangle(hole.Left - area.Left, hole.Top - area.Top, hole.Width, hole.Height);
                    graphics.FillRectangle(Brushes.Black, destination);
                    if (window == null) continue;
                    var visible = Rectangle.Intersect(hole, bounds);
                    if (visible.IsEmpty) continue;
                    var target = new Rectangle(visible.Left - area.Left, visible.Top - area.Top, visible.Width, visible.Height);
                    // Window pixels and screen bounds can differ in size, so source coordinates
                    // are scaled. For bounds 1000 wide and a frame 1250 wide, sx is 1.25, and a
                    // visible left edge 40 past bounds.Left reads from x = 50.
                    float sx = (float)window.Width / bounds.Width;
                    float sy = (float)window.Height / bounds.Height;
                    graphics.DrawImage(window, target,
                        (visible.Left - bounds.Left) * sx,
                        (visible.Top - bounds.Top) * sy,
                        visible.Width * sx, visible.Height * sy, GraphicsUnit.Pixel);
                }
            }
            return output;
        }
        catch { output.Dispose(); throw; }
    }
}
