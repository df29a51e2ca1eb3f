/*
 * Defines the pixel resources: each keeps a frame width, height and format kind, exposes an
 * optional device surface, and its Dispose frees native storage through FreeNative.
 * TextureSurface, PinnedResource and CopyableResource own a device surface; TextResource,
 * SizedResource, RawBufferResource and LockedBuffer own heap blocks; HandleSlotResource only holds
 * pointers set from outside. Release and Acquire free and reallocate storage for TextureSurface,
 * LockedBuffer and PinnedResource and are empty elsewhere, so the others keep their storage until
 * Dispose. CopyableResource adds a start/stop count that disposes it when it falls to zero.
 */
using System;

public abstract class ResourceBase : DisposableBase
{
    protected int FrameWidth;
    protected int FrameHeight;
    protected ParameterKind Format;

    public abstract unsafe NativeHandle* GetSurface();

    public ResourceBase(int width, int height)
    {
        this.FrameWidth = width;
        this.FrameHeight = height;
        // Parameter0, 4 bytes per pixel, is the default; constructors that don't set Format keep
        // it, as two TextureSurface constructors do.
        this.Format = ParameterKind.Parameter0;
    }

    /// <summary>
    /// Maps a format kind to its bytes per pixel. PlanarTransfer's Parameter6 is not listed, and
    /// PlanarTransfer overrides GetPixelSize so its own sizes don't pass through here.
    /// </summary>
    public static int GetBytesPerPixel(ParameterKind kind)
    {
        switch (kind)
        {
            case ParameterKind.Parameter0:
            case ParameterKind.Parameter1:
                return 4;
            case ParameterKind.Parameter2:
                return 3;
            case ParameterKind.Parameter3:
            case ParameterKind.Parameter9:
            case ParameterKind.Parameter10:
                return 2;
            case ParameterKind.Parameter7:
            case ParameterKind.Parameter8:
                return 1;
            // Unlisted kinds assert and give 0, which makes any size built from them 0.
            default:
                Assertions.Assert(false);
                return 0;
        }
    }

    public virtual int Width
    {
        get { return this.FrameWidth; }
    }

    public virtual int Height
    {
        get { return this.FrameHeight; }
    }

    public virtual ParameterKind Kind
    {
        get { return this.Format; }
    }
}

public abstract class NativeResource : ResourceBase
{
    /// <summary>
    /// Start of the resource's native bytes, or null when none is held.
    /// </summary>
    public abstract unsafe NativePixels* GetBufferPointer();

    public NativeResource(int width, int height)
        : base(width, height)
    {
    }
}

public sealed partial class TextureSurface : NativeResource, IProcessingUnit
{
    protected unsafe NativePixels* BufferPointer;
    protected unsafe NativeHandle* Handle;
    /// <summary>
    /// Columns and rows default to width and height when a constructor doesn't take them.
    /// </summary>
    protected int ColumnCount;
    protected int RowCount;
    protected PinnedResource Overlay;
    protected PinnedResource UpperPlane;
    protected PinnedResource LowerPlane;
    protected ImageBuffer FirstBuffer;
    protected ImageBuffer SecondBuffer;
    protected PinnedResource Mask;

    public TextureSurface(int width, int height, int columns, int rows, ParameterKind kind)
        : base(width, height)
    {
        this.ColumnCount = columns;
        this.RowCount = rows;
        // Format is set before AllocateNative because the surface size depends on it.
        this.Format = kind;
        this.AllocateNative();
    }

    public TextureSurface(int width, int height, ParameterKind kind)
        : base(width, height)
    {
        this.ColumnCount = width;
        this.RowCount = height;
        this.Format = kind;
        this.AllocateNative();
    }

    public TextureSurface(int width, int height, int columns, int rows)
        : base(width, height)
    {
        this.ColumnCount = columns;
        this.RowCount = rows;
        this.AllocateNative();
    }

    public TextureSurface(int width, int height)
        : base(width, height)
    {
        this.ColumnCount = width;
        this.RowCount = height;
        this.AllocateNative();
    }

    public override void Release()
    {
        // Release frees the surface and Acquire allocates a new one, so pixels don't survive the
        // pair and BufferPointer changes.
        this.FreeNative();
    }

    public override void Acquire()
    {
        this.AllocateNative();
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return this.Handle;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.BufferPointer;
    }

    public unsafe IntPtr GetSize()
    {
        // Wraps the surface handle as an IntPtr; zero after FreeNative.
        return new IntPtr(this.Handle);
    }

    public int Columns
    {
        get { return this.ColumnCount; }
    }

    public int Rows
    {
        get { return this.RowCount; }
    }

    protected override void Dispose(bool disposing)
    {
        // try/finally lets base.Dispose run even when FreeNative throws.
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

public sealed partial class TextResource : NativeResource
{
    protected unsafe NativePixels* BufferPointer;
    protected string Text;
    protected bool IsLocked;

    /// <summary>
    /// No pixel dimensions; the only storage is the text's ANSI copy.
    /// </summary>
    public TextResource(string text, bool locked)
        : base(0, 0)
    {
        this.IsLocked = locked;
        this.Text = text;
        this.AllocateNative();
    }

    public TextResource(string text)
        : base(0, 0)
    {
        this.IsLocked = false;
        this.Text = text;
        this.AllocateNative();
    }

    public string GetText()
    {
        return this.Text;
    }

    /// <summary>
    /// Empty, so the ANSI copy stays until Dispose.
    /// </summary>
    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    /// <summary>
    /// No device surface backs text.
    /// </summary>
    public override unsafe NativeHandle* GetSurface()
    {
        return null;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.BufferPointer;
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

public sealed partial class SizedResource : NativeResource
{
    protected unsafe NativePixels* BufferPointer;
    protected int Capacity;

    /// <summary>
    /// Capacity bytes, left uninitialized; width and height stay 0.
    /// </summary>
    public SizedResource(int capacity)
        : base(0, 0)
    {
        this.Capacity = capacity;
        this.AllocateNative();
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return null;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.BufferPointer;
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

public sealed partial class RawBufferResource : NativeResource
{
    protected unsafe NativePixels* DataPointer;

    /// <summary>
    /// data is copied into an owned block of width × height × bytes per pixel, so the caller's
    /// memory is not needed afterwards.
    /// </summary>
    public unsafe RawBufferResource(int width, int height, ParameterKind kind, void* data, int length)
        : base(width, height)
    {
        this.Format = kind;
        this.AllocateNative();
        this.AttachData(data, length);
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return null;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.DataPointer;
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

public sealed partial class HandleSlotResource : NativeResource
{
    protected unsafe NativePixels* BufferPointer;
    protected unsafe NativeHandle* HandlePointer;

    /// <summary>
    /// Starts empty; HasBuffer and HasHandle stay false until SetBufferPointer and SetHandle give
    /// non-null pointers.
    /// </summary>
    public unsafe HandleSlotResource(int width, int height, ParameterKind kind)
        : base(width, height)
    {
        this.Format = kind;
        this.BufferPointer = null;
        this.HandlePointer = null;
    }

    public unsafe void SetBufferPointer(IntPtr pointer)
    {
        this.BufferPointer = (NativePixels*)pointer.ToPointer();
    }

    public unsafe bool HasBuffer()
    {
        return this.BufferPointer != null;
    }

    public unsafe void SetHandle(IntPtr pointer)
    {
        this.HandlePointer = (NativeHandle*)pointer.ToPointer();
    }

    public unsafe bool HasHandle()
    {
        return this.HandlePointer != null;
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return this.HandlePointer;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.BufferPointer;
    }

    /// <summary>
    /// Dispose only clears the two pointers; the memory behind them is not freed here.
    /// </summary>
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

public sealed partial class LockedBuffer : NativeResource
{
    protected unsafe NativePixels* BufferPointer;
    protected object SyncLock;

    /// <summary>
    /// WriteRows calls serialize on SyncLock, which is made here before the buffer.
    /// </summary>
    public LockedBuffer(int width, int height, ParameterKind kind)
        : base(width, height)
    {
        this.SyncLock = new object();
        this.Format = kind;
        this.AllocateNative();
    }

    /// <summary>
    /// Release frees the heap block and Acquire allocates a new one of the same size, so contents
    /// and the address from GetBufferAddress change.
    /// </summary>
    public override void Release()
    {
        this.FreeNative();
    }

    public override void Acquire()
    {
        this.AllocateNative();
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return null;
    }

    public override unsafe NativePixels* GetBufferPointer()
    {
        return this.BufferPointer;
    }

    public unsafe IntPtr GetBufferAddress()
    {
        return new IntPtr(this.BufferPointer);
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

public sealed partial class PinnedResource : ResourceBase, IProcessingUnit
{
    protected unsafe NativeHandle* Handle;
    protected object SyncLock;
    protected int Revision;

    /// <summary>
    /// A device surface with no pixel pointer field; it derives straight from ResourceBase, not
    /// NativeResource.
    /// </summary>
    public PinnedResource(int width, int height, ParameterKind kind)
        : base(width, height)
    {
        this.Format = kind;
        this.SyncLock = new object();
        this.AllocateNative();
    }

    public override void Release()
    {
        this.FreeNative();
    }

    public override void Acquire()
    {
        this.AllocateNative();
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return this.Handle;
    }

    public unsafe IntPtr GetSize()
    {
        return new IntPtr(this.Handle);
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

public partial class CopyableResource : ResourceBase, IPlaybackControl
{
    protected unsafe NativeHandle* Handle;
    protected object SyncLock;
    protected int ActiveCount;

    /// <summary>
    /// Copies rowCount rows of rowLength bytes into packed destination rows, reading source rows
    /// sourceStride apart. Each row's room is what is left of destinationSize from its offset; the
    /// loop stops once that reaches zero, and a row longer than its room throws in CopyBytes. With
    /// size 10, length 4 and 3 rows, rows 0 and 1 fit (room 10, then 6) and row 2 throws (room 2).
    /// </summary>
    protected unsafe void CopyStridedRows(byte* destination, int destinationSize, byte* source, int sourceStride, int rowLength, int rowCount, bool flipVertical)
    {
        for (int row = 0; row < rowCount; row++)
        {
            int remaining = destinationSize - rowLength * row;
            if (remaining <= 0)
            {
                break;
            }
            // Flipping reads the last source row into the first destination row: with 3 rows, row
            // 0 takes source row 2.
            int sourceRow = flipVertical ? rowCount - 1 - row : row;
            CopyBytes(destination + rowLength * row, (uint)remaining, source + sourceStride * sourceRow, (uint)rowLength);
        }
    }

    private static unsafe void CopyBytes(byte* destination, uint destinationSize, byte* source, uint count)
    {
        // Checked before any byte is written, so a failing row leaves its destination untouched.
        if (count > destinationSize)
        {
            throw new ArgumentOutOfRangeException("count");
        }
        for (uint index = 0; index < count; index++)
        {
            destination[index] = source[index];
        }
    }

    public CopyableResource(int width, int height, ParameterKind kind)
        : base(width, height)
    {
        // Format is set before AllocateNative, since the virtual GetFrameSize reads it through
        // GetPixelSize.
        this.Format = kind;
        this.SyncLock = new object();
        this.AllocateNative();
    }

    /// <summary>
    /// Empty: the surface lives until Dispose.
    /// </summary>
    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    public override unsafe NativeHandle* GetSurface()
    {
        return this.Handle;
    }

    public virtual unsafe void TransferFrame(byte* data, int length, ToggleState2 state)
    {
        int rowBytes = this.FrameWidth * this.GetPixelSize();
        // Row count truncates: length 1000 with 300-byte rows copies 3 rows and ignores 100 bytes;
        // a zero width makes rowBytes 0 and the division throws DivideByZeroException.
        this.TransferRows(data, rowBytes, length / rowBytes, state);
    }

    /// <summary>
    /// Adds amount to the same count Start and Stop change; it never disposes, even at zero or
    /// below.
    /// </summary>
    public virtual void SetVolume(int amount)
    {
        this.ActiveCount = this.ActiveCount + amount;
    }

    /// <summary>
    /// The count starts at 0, so each Stop needs an earlier Start.
    /// </summary>
    public virtual void Start()
    {
        this.ActiveCount = this.ActiveCount + 1;
    }

    public virtual void Stop()
    {
        this.ActiveCount = this.ActiveCount - 1;
        Assertions.Assert(this.ActiveCount >= 0);
        // The Stop that brings the count to zero disposes the resource and its surface.
        if (this.ActiveCount == 0)
        {
            this.Dispose();
        }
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

public partial class StridedTransfer : CopyableResource
{
    protected unsafe NativeHandle* FrontHandle;
    protected unsafe NativeHandle* BackHandle;
    protected unsafe NativeHandle* SpareHandle;
    protected int Pitch;

    public StridedTransfer(int width, int height, ParameterKind kind)
        : base(width, height, kind)
    {
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    /// <summary>
    /// Returns null even though the base constructor allocated a surface in Handle; FreeNative
    /// still releases that surface.
    /// </summary>
    public override unsafe NativeHandle* GetSurface()
    {
        return null;
    }

    /// <summary>
    /// Passes Off, so written frames keep their row order, unlike CopyableResource.WriteFrame.
    /// </summary>
    public override unsafe void WriteFrame(byte* data, int length)
    {
        this.TransferFrame(data, length, ToggleState2.Off);
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            // FreeNative runs here and again in CopyableResource.Dispose; the null check on Handle
            // makes the second call do nothing.
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}

public partial class PlanarTransfer : CopyableResource
{
    protected unsafe NativeHandle* PrimaryHandle;
    protected unsafe NativeHandle* SecondaryHandle;
    protected int Alignment;

    /// <summary>
    /// Fixed Parameter6 kind; the base constructor allocates width × height × 3/2 bytes through the
    /// overridden GetFrameSize, 460,800 for 640 by 480.
    /// </summary>
    public unsafe PlanarTransfer(int width, int height)
        : base(width, height, ParameterKind.Parameter6)
    {
        this.PrimaryHandle = null;
        this.SecondaryHandle = null;
    }

    public override void Release()
    {
    }

    public override void Acquire()
    {
    }

    /// <summary>
    /// Unflipped like StridedTransfer; TransferFrame's rows are width bytes each because
    /// GetPixelSize is 1.
    /// </summary>
    public override unsafe void WriteFrame(byte* data, int length)
    {
        this.TransferFrame(data, length, ToggleState2.Off);
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            // Same double FreeNative as StridedTransfer, made harmless by the Handle check.
            this.FreeNative();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}
