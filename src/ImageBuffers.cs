/*
 * Wraps image storage and video frame planes as DisposableBase objects. ImageBuffer holds layout,
 * precision, packing, stride and height, and derives a block count and a format code from them.
 * ManagedImageBuffer adds an owned copy of the pixel data. PlanarFrame holds a luma plane and two
 * half-size chroma planes, and BiPlanarFrame holds luma and one chroma plane. Both copy a
 * contiguous frame into their planes plane by plane and pass Release and Acquire on to each plane.
 * The three handle classes create their native object in the constructor and free it on Dispose.
 */
using System;

public abstract class ImageBuffer : DisposableBase
{
    protected int Precision;
    protected bool IsPacked;
    protected int Stride;
    protected int Height;
    protected SeverityLevel Layout;
    protected unsafe NativeBuffer2* DataPointer;

    public abstract unsafe NativeSurface* GetPrimaryHandle();

    public abstract unsafe NativeBuffer2* GetSecondaryHandle();

    public ImageBuffer(SeverityLevel layout, int precision, bool packed, int stride, int height)
    {
        // Precision runs up to 8, and a precision of 0 is accepted only for packed buffers.
        Assertions.Assert(precision <= 8);
        Assertions.Assert(precision != 0 || packed);
        this.Precision = precision;
        this.IsPacked = packed;
        this.Stride = stride;
        this.Height = height;
        this.Layout = layout;
    }

    public int GetStride()
    {
        return this.Stride;
    }

    public int GetHeight()
    {
        return this.Height;
    }

    /// <summary>
    /// A height of 480 gives 160 for Debug or Error, 240 for Info or Critical, 480 for Notice and
    /// 478 for Warning.
    /// </summary>
    public int GetBlockCount()
    {
        switch (this.Layout)
        {
            case SeverityLevel.Debug:
            case SeverityLevel.Error:
                return this.Height / 3;
            case SeverityLevel.Info:
            case SeverityLevel.Critical:
                return this.Height / 2;
            case SeverityLevel.Notice:
                return this.Height;
            case SeverityLevel.Warning:
                // Warning is clamped at zero, so a height of 1 gives 0 rather than -1.
                return this.Height - 2 < 0 ? 0 : this.Height - 2;
            default:
                // Any other layout fails the assertion and yields 0.
                Assertions.Assert(false);
                return 0;
        }
    }

    public uint GetFormatCode()
    {
        // Packing picks the base code, and a precision of 1 to 8 is added from bit 8 up. A packed
        // buffer of precision 4 gives 66 + 1024 = 1090, and an unpacked one of precision 0 stays
        // 2.
        uint code = this.IsPacked ? 66u : 2u;
        if (this.Precision >= 1 && this.Precision <= 8)
        {
            code += (uint)this.Precision << 8;
        }
        return code;
    }

    public PixelFormat GetPixelFormat()
    {
        // The layout is shifted down by one before matching, and a value with no case gives
        // (PixelFormat)2.
        switch ((int)this.Layout - 1)
        {
            case (int)SeverityLevel.Debug:
                return (PixelFormat)3;
            case (int)SeverityLevel.Info:
                return (PixelFormat)1;
            case (int)SeverityLevel.Notice:
                return (PixelFormat)6;
            case (int)SeverityLevel.Warning:
                return (PixelFormat)4;
            case (int)SeverityLevel.Error:
                return (PixelFormat)5;
            default:
                return (PixelFormat)2;
        }
    }

    public unsafe NativeBuffer2* GetDataPointer()
    {
        return this.DataPointer;
    }
}

public sealed partial class ManagedImageBuffer : ImageBuffer
{
    private unsafe NativeSurface* primaryHandle;
    private unsafe NativeBuffer2* secondaryHandle;
    private int dataLength;

    public unsafe ManagedImageBuffer(SeverityLevel layout, int precision, bool packed, void* data, int stride, int height)
        : base(layout, precision, packed, stride, height)
    {
        // Owns a copy of stride times height bytes, so a 1920 stride and 1080 rows copy 2073600
        // bytes.
        this.AttachData(data, stride * height);
    }

    /// <summary>
    /// Release and Acquire leave the data copy alone, and only Dispose frees it.
    /// </summary>
    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    public override unsafe NativeSurface* GetPrimaryHandle()
    {
        return this.primaryHandle;
    }

    public override unsafe NativeBuffer2* GetSecondaryHandle()
    {
        return this.secondaryHandle;
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            // FreeNative runs inside try, so base.Dispose is still reached if freeing throws.
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public class PlanarFrame : DisposableBase
{
    public LockedBuffer LumaPlane;
    public LockedBuffer ChromaUPlane;
    public LockedBuffer ChromaVPlane;
    public int FrameWidth;
    public int FrameHeight;

    protected void CreatePlanes()
    {
        // Chroma planes are half the frame each way, so a 640 by 480 frame gets two 320 by 240
        // chroma planes. Odd sizes round down.
        this.LumaPlane = new LockedBuffer(this.FrameWidth, this.FrameHeight, ParameterKind.Parameter8);
        this.ChromaUPlane = new LockedBuffer(this.FrameWidth / 2, this.FrameHeight / 2, ParameterKind.Parameter8);
        this.ChromaVPlane = new LockedBuffer(this.FrameWidth / 2, this.FrameHeight / 2, ParameterKind.Parameter8);
    }

    protected void DisposePlanes()
    {
        // Each plane is disposed and nulled on its own, so a partly built frame or a repeated call
        // is handled.
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Dispose();
            this.LumaPlane = null;
        }
        if (this.ChromaUPlane != null)
        {
            this.ChromaUPlane.Dispose();
            this.ChromaUPlane = null;
        }
        if (this.ChromaVPlane != null)
        {
            this.ChromaVPlane.Dispose();
            this.ChromaVPlane = null;
        }
    }

    public PlanarFrame(int width, int height)
    {
        this.FrameWidth = width;
        this.FrameHeight = height;
        this.CreatePlanes();
    }

    /// <summary>
    /// Null checks let Release and Acquire run after DisposePlanes without touching freed planes.
    /// </summary>
    public override void Release()
    {
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Release();
        }
        if (this.ChromaUPlane != null)
        {
            this.ChromaUPlane.Release();
        }
        if (this.ChromaVPlane != null)
        {
            this.ChromaVPlane.Release();
        }
    }

    public override void Acquire()
    {
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Acquire();
        }
        if (this.ChromaUPlane != null)
        {
            this.ChromaUPlane.Acquire();
        }
        if (this.ChromaVPlane != null)
        {
            this.ChromaVPlane.Acquire();
        }
    }

    public unsafe void WritePlanes(sbyte* data, int lumaStride, int chromaStride, int height)
    {
        bool ready = this.LumaPlane != null && this.ChromaUPlane != null && this.ChromaVPlane != null;
        // Check reports a missing plane, and the copy is skipped when a plane is missing.
        Assertions.Check(ready);
        if (ready)
        {
            // Input is one block made of height luma rows, then height/2 V rows, then height/2 U
            // rows. A 640 luma stride, 320 chroma stride and 480 rows put V at byte 307200 and U
            // at 307200 + 76800 = 384000.
            sbyte* position = data;
            this.LumaPlane.WriteRows(position, lumaStride, height);
            position += lumaStride * height;
            this.ChromaVPlane.WriteRows(position, chromaStride, height / 2);
            position += chromaStride * (height / 2);
            this.ChromaUPlane.WriteRows(position, chromaStride, height / 2);
        }
    }

    public unsafe void WritePlanesSwapped(sbyte* data, int lumaStride, int chromaStride, int height)
    {
        bool ready = this.LumaPlane != null && this.ChromaUPlane != null && this.ChromaVPlane != null;
        Assertions.Check(ready);
        if (ready)
        {
            sbyte* position = data;
            this.LumaPlane.WriteRows(position, lumaStride, height);
            position += lumaStride * height;
            // Same layout as WritePlanes, except that U takes the block right after luma and V the
            // one after it.
            this.ChromaUPlane.WriteRows(position, chromaStride, height / 2);
            position += chromaStride * (height / 2);
            this.ChromaVPlane.WriteRows(position, chromaStride, height / 2);
        }
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            this.DisposePlanes();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public class BiPlanarFrame : DisposableBase
{
    public LockedBuffer LumaPlane;
    public LockedBuffer ChromaPlane;
    public int FrameWidth;
    public int FrameHeight;

    protected void CreatePlanes()
    {
        this.LumaPlane = new LockedBuffer(this.FrameWidth, this.FrameHeight, ParameterKind.Parameter8);
        // The single chroma plane is half-size each way and uses Parameter10 where luma uses
        // Parameter8.
        this.ChromaPlane = new LockedBuffer(this.FrameWidth / 2, this.FrameHeight / 2, ParameterKind.Parameter10);
    }

    protected void DisposePlanes()
    {
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Dispose();
            this.LumaPlane = null;
        }
        if (this.ChromaPlane != null)
        {
            this.ChromaPlane.Dispose();
            this.ChromaPlane = null;
        }
    }

    public BiPlanarFrame(int width, int height)
    {
        this.FrameWidth = width;
        this.FrameHeight = height;
        this.CreatePlanes();
    }

    public override void Release()
    {
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Release();
        }
        if (this.ChromaPlane != null)
        {
            this.ChromaPlane.Release();
        }
    }

    public override void Acquire()
    {
        if (this.LumaPlane != null)
        {
            this.LumaPlane.Acquire();
        }
        if (this.ChromaPlane != null)
        {
            this.ChromaPlane.Acquire();
        }
    }

    public unsafe void WritePlanes(sbyte* data, int lumaStride, int chromaStride, int height)
    {
        bool ready = this.LumaPlane != null && this.ChromaPlane != null;
        Assertions.Check(ready);
        if (ready)
        {
            sbyte* position = data;
            this.LumaPlane.WriteRows(position, lumaStride, height);
            // Chroma rows follow the luma rows directly, so 480 luma rows at stride 640 put chroma
            // at byte 307200 for 240 rows.
            position += lumaStride * height;
            this.ChromaPlane.WriteRows(position, chromaStride, height / 2);
        }
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            this.DisposePlanes();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public sealed partial class ExternalHandle : DisposableBase, IHandleProvider
{
    private unsafe NativeImage* image;
    private string source;

    public ExternalHandle(string source)
    {
        this.source = source;
        // The image is created in the constructor, so any failure from AllocateNative surfaces
        // there, and Release and Acquire do not recreate it.
        this.AllocateNative();
    }

    public unsafe NativeImage* GetHandle()
    {
        return this.image;
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public abstract class HandleBase : DisposableBase
{
    /// <summary>
    /// Each subclass sets this pointer when it allocates, and GetHandle hands it out unchanged.
    /// </summary>
    protected unsafe NativeHandleInfo* Handle;

    public HandleBase()
    {
    }

    public unsafe NativeHandleInfo* GetHandle()
    {
        return this.Handle;
    }
}

public partial class TextHandle : HandleBase
{
    private string text;

    public TextHandle(string text)
    {
        this.text = text;
        this.AllocateNative();
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public partial class NamedStructHandle : HandleBase
{
    private unsafe NativeState* state;
    private string name;

    public unsafe NamedStructHandle(string name)
    {
        // Both pointers start null before AllocateNative, so FreeNative sees null if allocation
        // never sets Handle.
        this.Handle = null;
        this.state = null;
        this.name = name;
        this.AllocateNative();
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}
