/*
 * The native records that the library passes by pointer. Each is a plain struct allocated with
 * Marshal.AllocHGlobal; records read by byte offset have fields at those offsets, and records that
 * are only passed around are empty.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The sample ring buffer's session, laid out as the header comment of Module1.cs gives.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 56)]
public struct NativeSession
{
	[FieldOffset(8)] public int Buffer;
	[FieldOffset(12)] public int Capacity;
	[FieldOffset(16)] public int Front;
	[FieldOffset(20)] public int Back;
	[FieldOffset(24)] public int Count;
	[FieldOffset(28)] public int Total;
	[FieldOffset(32)] public long Rate;
	[FieldOffset(40)] public long Timestamp;
	[FieldOffset(48)] public byte BigEndian;
}

public struct NativeVector4 { public float X, Y, Z, W; }
public struct BufferDesc { public float X, Y; }
public struct NativeVector3 { public float X, Y, Z; }
public struct Vector3Data { public float X, Y, Z; }
public struct Matrix { public unsafe fixed float M[16]; }
public struct NativeMatrix { public unsafe fixed float M[16]; }
public struct SurfaceFormat { public int Value; }

public unsafe struct NativeAnsiString { public sbyte* Text; public int Length; }
public unsafe struct NativeUnicodeString { public char* Text; public int Length; }

// Records that own one pointer, and the blocks that hold such a member at byte 12.
public unsafe struct k6 { public void* Owned; }
public unsafe struct v7 { public void* Owned; }
public unsafe struct tt { public void* Owned; }
public class qk { [StructLayout(LayoutKind.Explicit, Size = 16)] public struct a { [FieldOffset(12)] public k6 Member; } }
public class t1 { [StructLayout(LayoutKind.Explicit, Size = 16)] public struct a { [FieldOffset(12)] public v7 Member; } }
public class tl { [StructLayout(LayoutKind.Explicit, Size = 16)] public struct a { [FieldOffset(12)] public tt Member; } }

// An item that owns a block and records its parent, a holder of one item, and a list of holders.
public unsafe struct wg { public void* Owned; public void* Parent; }
public unsafe struct adp { public void* Item; }
public unsafe struct li { public adp* Last; }

// Iterators whose 32-bit position stands at byte 4.
[StructLayout(LayoutKind.Explicit, Size = 8)] public struct PixelRef { [FieldOffset(4)] public int Position; }
[StructLayout(LayoutKind.Explicit, Size = 8)] public struct eq { [FieldOffset(4)] public int Position; }

// Vertices that start with three floats, and vertices with a SurfaceFormat after them.
public struct aa9 { public Vector3Data Position; }
public struct um { public Vector3Data Position; }
public struct un { public Vector3Data Position; }
public struct uo { public Vector3Data Position; }
public struct v6 { public Vector3Data Position; }
public struct uq { public Vector3Data Position; }
public struct ur { public Vector3Data Position; }
public struct gc { public Vector3Data Position; }
public struct f2 { public Vector3Data Position; }
public struct gl { public Vector3Data Position; public SurfaceFormat Format; }
public struct tb { public Vector3Data Position; public SurfaceFormat Format; }
public struct vl { public Vector3Data Position; public SurfaceFormat Format; }
public struct q8 { public Vector3Data Position; public SurfaceFormat Format; }
public struct te { public Vector3Data Position; public SurfaceFormat Format; }
public struct q9 { public Vector3Data Position; public SurfaceFormat Format; }
public struct tg { public Vector3Data Position; public SurfaceFormat Format; }
public struct tf { public Vector3Data Position; public SurfaceFormat Format; }
public struct vf { public Vector3Data Position; public SurfaceFormat Format; }

// Records that the code only passes around.
public struct uk { }
public struct on { }
public struct jq { }
public struct em { }
public struct nm { }
public struct i7 { }
public struct op { }
public struct ado { }
public struct NativeRecordB { }
public struct NativeRecordE { }
public struct NativeBuffer { }
public struct NativeBuffer2 { }
public struct NativeSurface { }
public struct NativeImage { }
public struct NativeHandleInfo { }
public struct NativeState { }
public struct NativeHandle { }
public struct NativePixels { }
public struct NativeCodec { }
public struct NativeRenderer { }
public struct NativeFilter { }
public struct NativeStream { }
public struct NativeContext { }
public struct NativeFormat { }
public struct NativeSurfaceHandle { }
public struct NativeSoundBuffer { }
public struct NativeSoundDevice { }
public struct NativeFrameInfo { }

public enum PixelFormat : int
{
}
