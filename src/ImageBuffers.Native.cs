/*
 * Creates and frees the native parts behind four handle classes. These are a managed image
 * buffer's own copy of pixel data, a texture created from a file, a pixel shader created from
 * text, and an ANSI copy of a name. Each FreeNative checks for null and then clears the pointer,
 * so a second call does nothing.
 */
using System;
using System.Runtime.InteropServices;

public sealed partial class ManagedImageBuffer
{
    private unsafe void AttachData(void* data, int length)
    {
        // The copy lives in unmanaged memory, so the buffer keeps its data after the caller's
        // block goes away.
        this.DataPointer = (NativeBuffer2*)Marshal.AllocHGlobal(length);
        Buffer.MemoryCopy(data, this.DataPointer, length, length);
        this.dataLength = length;
    }

    private unsafe void FreeNative()
    {
        if (this.DataPointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.DataPointer);
            this.DataPointer = null;
            this.dataLength = 0;
        }
    }
}

public sealed partial class ExternalHandle
{
    private unsafe void AllocateNative()
    {
        int hr = Direct3D9.CreateTextureFromFile(VideoEngine.GetDevicePointer(), this.source, out this.image);
        // A negative result is a failure code, which is passed to ErrorThrower with the message.
        if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Loading the image failed");
    }

    private unsafe void FreeNative()
    {
        if (this.image != null)
        {
            Direct3D9.Release(this.image);
            this.image = null;
        }
    }
}

public partial class TextHandle
{
    private unsafe void AllocateNative()
    {
        int hr = Direct3D9.CreatePixelShader(VideoEngine.GetDevicePointer(), this.text, out this.Handle);
        if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Creating the pixel shader failed");
    }

    private unsafe void FreeNative()
    {
        if (this.Handle != null)
        {
            Direct3D9.Release(this.Handle);
            this.Handle = null;
        }
    }
}

public partial class NamedStructHandle
{
    private unsafe void AllocateNative()
    {
        this.Handle = (NativeHandleInfo*)Marshal.StringToHGlobalAnsi(this.name);
    }

    private unsafe void FreeNative()
    {
        if (this.Handle != null)
        {
            Marshal.FreeHGlobal((IntPtr)this.Handle);
            this.Handle = null;
        }
    }
}
