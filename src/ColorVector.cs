/*
 * Owns a native four-float record and exposes the first float, a setter that writes 1 into all
 * four, and a Normalize that passes the pointer to Module1.Normalize as both arguments. FreeNative
 * frees the block once, then nulls the pointer.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public sealed class ColorVector : IDisposable
{
	private unsafe NativeVector4* native;

	public unsafe ColorVector(float x, float y, float z, float w)
	{
		native = (NativeVector4*)Marshal.AllocHGlobal(sizeof(NativeVector4));
		native->X = x;
		native->Y = y;
		native->Z = z;
		native->W = w;
	}

	private unsafe void FreeNative()
	{
		if (native != null)
		{
			NativeMethods.Free(native);
			native = null;
		}
	}

	private void Destroy()
	{
		FreeNative();
	}

	public unsafe float X
	{
		get
		{
			return *(float*)native;
		}
		set
		{
			*(float*)native = value;
		}
	}

	/// <summary>
	/// Writes 1 at byte offsets 12, 8, 4 and 0, last float first.
	/// </summary>
	public unsafe void SetIdentity()
	{
		*(float*)((nint)native + 12) = 1f;
		*(float*)((nint)native + 8) = 1f;
		*(float*)((nint)native + 4) = 1f;
		*(float*)native = 1f;
	}

	public unsafe void Normalize()
	{
		Module1.Normalize(native, native);
	}

	public unsafe NativeVector4* Pointer
	{
		get
		{
			return native;
		}
	}

	protected void DisposeCore([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}
		FreeNative();
	}

	public void Dispose()
	{
		DisposeCore(disposing: true);
		GC.SuppressFinalize(this);
	}
}
