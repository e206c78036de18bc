/*
 * STAND-IN for the Windows Runtime capture types (Windows.Graphics.Capture and the types it hands
 * around), which no package served here provides. It holds only the members RecordingCapture
 * calls, so that file compiles unchanged. There is no Direct3D capture on this machine: every call
 * that would need it throws PlatformNotSupportedException, which RecordingCapture catches before
 * taking its own fallbacks. AsBuffer and AsTask do their real work.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Storage.Streams;

namespace Windows.Graphics
{
    public struct SizeInt32 { public int Width; public int Height; }
}

namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult> { TResult GetResults(); }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer { uint Capacity { get; } uint Length { get; set; } }
}

namespace Windows.Graphics.DirectX
{
    public enum DirectXPixelFormat { B8G8R8A8UIntNormalized = 87 }
}

namespace Windows.Graphics.DirectX.Direct3D11
{
    public interface IDirect3DDevice : IDisposable { }
    public interface IDirect3DSurface : IDisposable { }
}

namespace Windows.Graphics.Capture
{
    using Windows.Graphics.DirectX;

    static class NoCapture
    {
        public static Exception Error() { return new PlatformNotSupportedException("no Direct3D capture on this machine"); }
    }

    public sealed class GraphicsCaptureItem
    {
        GraphicsCaptureItem() { }
        public SizeInt32 Size { get { throw NoCapture.Error(); } }
    }

    public sealed class GraphicsCaptureSession : IDisposable
    {
        GraphicsCaptureSession() { }
        public bool IsCursorCaptureEnabled { get; set; }
        public bool IsBorderRequired { get; set; }
        public void StartCapture() { throw NoCapture.Error(); }
        /// <summary>
        /// Does nothing in this stub, unlike Windows, where disposing the session ends the capture.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class Direct3D11CaptureFrame : IDisposable
    {
        Direct3D11CaptureFrame() { }
        public SizeInt32 ContentSize { get { throw NoCapture.Error(); } }
        public IDirect3DSurface Surface { get { throw NoCapture.Error(); } }
        public void Dispose() { }
    }

    public sealed class Direct3D11CaptureFramePool : IDisposable
    {
        Direct3D11CaptureFramePool() { }
        /// <summary>
        /// Throws PlatformNotSupportedException in this stub, as do the other capture members here,
        /// unlike Windows, where this creates a frame pool on the given Direct3D device.
        /// </summary>
        public static Direct3D11CaptureFramePool CreateFreeThreaded(IDirect3DDevice device, DirectXPixelFormat format, int buffers, SizeInt32 size) { throw NoCapture.Error(); }
        public GraphicsCaptureSession CreateCaptureSession(GraphicsCaptureItem item) { throw NoCapture.Error(); }
        public Direct3D11CaptureFrame TryGetNextFrame() { throw NoCapture.Error(); }
        public void Recreate(IDirect3DDevice device, DirectXPixelFormat format, int buffers, SizeInt32 size) { throw NoCapture.Error(); }
        public void Dispose() { }
    }
}

namespace Windows.Graphics.Imaging
{
    public sealed class SoftwareBitmap : IDisposable
    {
        SoftwareBitmap() { }
        public static IAsyncOperation<SoftwareBitmap> CreateCopyFromSurfaceAsync(IDirect3DSurface surface) { throw Windows.Graphics.Capture.NoCapture.Error(); }
        public int PixelWidth { get { throw Windows.Graphics.Capture.NoCapture.Error(); } }
        public int PixelHeight { get { throw Windows.Graphics.Capture.NoCapture.Error(); } }
        public void CopyToBuffer(IBuffer buffer) { throw Windows.Graphics.Capture.NoCapture.Error(); }
        public void Dispose() { }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        sealed class ArrayBuffer : IBuffer
        {
            public readonly byte[] Bytes;
            public ArrayBuffer(byte[] bytes) { Bytes = bytes; Length = (uint)bytes.Length; }
            public uint Capacity { get { return (uint)Bytes.Length; } }
            public uint Length { get; set; }
        }

        // The buffer views the array itself, so what is written into the buffer lands in it.
        public static IBuffer AsBuffer(this byte[] source) { return new ArrayBuffer(source); }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> operation)
        {
            // Calls GetResults at once on a pool thread, unlike the library's AsTask, which waits
            // for the operation to complete before taking its results.
            return Task.Run(() => operation.GetResults());
        }
    }
}
