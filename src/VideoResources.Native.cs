/*
 * Gives each resource type its native storage. Surface types take a block from the Direct3D
 * device, whose size counts against the device's remaining video memory, and buffer types take
 * process heap memory through Marshal. Each AllocateNative sizes its block from width, height and
 * bytes per pixel, or from the text or capacity. Each FreeNative releases the block and nulls the
 * pointer, so a second call does nothing. CopyableResource moves surface pixels row by row, and
 * PlanarTransfer changes the per-pixel and frame sizes it uses.
 */
using System;
using System.Runtime.InteropServices;

public sealed partial class TextureSurface
{
    private unsafe void AllocateNative()
    {
        // Size is width × height × bytes per pixel: 640 by 480 in Parameter0 asks for 1,228,800
        // bytes, and the call returns a negative HRESULT when the device has less than that left.
        int hr = Direct3D9.CreateSurface(VideoEngine.GetDevicePointer(), this.FrameWidth * this.FrameHeight * GetBytesPerPixel(this.Format), out this.Handle);
        if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Creating the texture surface failed");
        // Points at the pixels just past the surface's header in the same block.
        this.BufferPointer = Direct3D9.GetPixels(this.Handle);
    }

    private unsafe void FreeNative()
    {
        if (this.Handle != null)
        {
            Direct3D9.ReleaseSurface(this.Handle);
            this.Handle = null;
            this.BufferPointer = null;
        }
    }

    public unsafe CopyableResource Transform(CopyableResource resource, ParameterKind kind)
    {
        return CopyableResource.CopySurface(this, this.Handle, resource, kind);
    }
}

public sealed partial class TextResource
{
    private unsafe void AllocateNative()
    {
        // The ANSI copy is taken at construction and freed only in FreeNative.
        this.BufferPointer = (NativePixels*)Marshal.StringToHGlobalAnsi(this.Text);
    }

    private unsafe void FreeNative()
    {
        if (this.BufferPointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.BufferPointer);
            this.BufferPointer = null;
        }
    }
}

public sealed partial class SizedResource
{
    private unsafe void AllocateNative()
    {
        this.BufferPointer = (NativePixels*)Marshal.AllocHGlobal(this.Capacity);
    }

    private unsafe void FreeNative()
    {
        if (this.BufferPointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.BufferPointer);
            this.BufferPointer = null;
        }
    }
}

public sealed partial class RawBufferResource
{
    private unsafe void AllocateNative()
    {
        this.DataPointer = (NativePixels*)Marshal.AllocHGlobal(this.FrameWidth * this.FrameHeight * GetBytesPerPixel(this.Format));
    }

    private unsafe void AttachData(void* data, int length)
    {
        // Buffer.MemoryCopy throws ArgumentOutOfRangeException when length exceeds the block of
        // width × height × bytes per pixel.
        Buffer.MemoryCopy(data, this.DataPointer, this.FrameWidth * this.FrameHeight * GetBytesPerPixel(this.Format), length);
    }

    private unsafe void FreeNative()
    {
        if (this.DataPointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.DataPointer);
            this.DataPointer = null;
        }
    }
}

public sealed partial class HandleSlotResource
{
    private unsafe void FreeNative()
    {
        // Clears the pointers without freeing them; they come in through SetBufferPointer and
        // SetHandle.
        this.BufferPointer = null;
        this.HandlePointer = null;
    }
}

public sealed partial class LockedBuffer
{
    private unsafe void AllocateNative()
    {
        this.BufferPointer = (NativePixels*)Marshal.AllocHGlobal(this.FrameWidth * this.FrameHeight * GetBytesPerPixel(this.Format));
    }

    private unsafe void FreeNative()
    {
        if (this.BufferPointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.BufferPointer);
            this.BufferPointer = null;
        }
    }

    public unsafe void WriteRows(sbyte* data, int stride, int rows)
    {
        lock (this.SyncLock)
        {
            // Destination rows are packed at rowBytes while source rows sit stride apart: width
            // 100 in Parameter2 gives 300-byte rows, and rows past FrameHeight are dropped.
            int rowBytes = this.FrameWidth * GetBytesPerPixel(this.Format);
            for (int row = 0; row < rows && row < this.FrameHeight; row++)
            {
                Buffer.MemoryCopy(data + stride * row, (byte*)this.BufferPointer + rowBytes * row, rowBytes, rowBytes);
            }
        }
    }
}

public sealed partial class PinnedResource
{
    private unsafe void AllocateNative()
    {
        // Unlike TextureSurface, no pixel pointer is kept; CopySurface looks up the pixels when
        // copying.
        int hr = Direct3D9.CreateSurface(VideoEngine.GetDevicePointer(), this.FrameWidth * this.FrameHeight * GetBytesPerPixel(this.Format), out this.Handle);
        if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Creating the pinned surface failed");
    }

    private unsafe void FreeNative()
    {
        if (this.Handle != null)
        {
            Direct3D9.ReleaseSurface(this.Handle);
            this.Handle = null;
        }
    }

    public unsafe CopyableResource Transform(CopyableResource resource, ParameterKind kind)
    {
        return CopyableResource.CopySurface(this, this.Handle, resource, kind);
    }
}

public partial class CopyableResource
{
    private unsafe void AllocateNative()
    {
        // GetFrameSize is virtual, so a PlanarTransfer built through this constructor gets its 3/2
        // size.
        int hr = Direct3D9.CreateSurface(VideoEngine.GetDevicePointer(), this.GetFrameSize(), out this.Handle);
        if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Creating the copy surface failed");
    }

    protected unsafe void FreeNative()
    {
        if (this.Handle != null)
        {
            Direct3D9.ReleaseSurface(this.Handle);
            this.Handle = null;
        }
    }

    /// <summary>
    /// Copies the pixels of owner's surface top-down into resource, or into a new CopyableResource
    /// of owner's size and the given kind when resource is null.
    /// </summary>
    internal static unsafe CopyableResource CopySurface(ResourceBase owner, NativeHandle* surface, CopyableResource resource, ParameterKind kind)
    {
        if (resource == null)
        {
            resource = new CopyableResource(owner.Width, owner.Height, kind);
        }
        // The byte count uses the owner's kind and TransferFrame divides it by the resource's row
        // bytes: a 640 by 480 Parameter0 owner into a Parameter0 resource gives 1,228,800 bytes,
        // 2560 per row, 480 rows, unflipped.
        resource.TransferFrame((byte*)Direct3D9.GetPixels(surface), owner.Width * owner.Height * GetBytesPerPixel(owner.Kind), ToggleState2.Off);
        return resource;
    }

    public virtual int GetPixelSize()
    {
        return GetBytesPerPixel(this.Format);
    }

    protected virtual int GetFrameSize()
    {
        return this.FrameWidth * this.FrameHeight * this.GetPixelSize();
    }

    public unsafe void TransferRows(byte* data, int rowBytes, int rows, ToggleState2 state)
    {
        // Rows are packed on both sides, with stride and row length both rowBytes; On flips them
        // vertically.
        this.CopyStridedRows((byte*)Direct3D9.GetPixels(this.Handle), this.GetFrameSize(), data, rowBytes, rowBytes, rows, state == ToggleState2.On);
    }

    public virtual unsafe void WriteFrame(byte* data, int length)
    {
        // Passes On, so frames written through this base method land flipped; StridedTransfer and
        // PlanarTransfer pass Off.
        this.TransferFrame(data, length, ToggleState2.On);
    }
}

public partial class PlanarTransfer
{
    public override int GetPixelSize()
    {
        return 1;
    }

    protected override int GetFrameSize()
    {
        // One byte per pixel plus half again, rounded down after multiplying: 4 by 2 gives 12
        // bytes.
        return this.FrameWidth * this.FrameHeight * 3 / 2;
    }
}
