/*
 * Owns a native three-float record. SetIdentity writes 1 into all three floats, and Invert, Scale,
 * Length and LengthSquared pass the pointer to Module1 helpers. FreeNative frees the block once
 * and nulls the pointer, so later disposal does nothing further.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public sealed class NativeTransform : IDisposable
{
	private unsafe NativeVector3* native;

	public unsafe NativeTransform(float x, float y, float z)
	{
		native = (NativeVector3*)Marshal.AllocHGlobal(sizeof(NativeVector3));
		native->X = x;
		native->Y = y;
		native->Z = z;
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

	public unsafe void SetIdentity()
	{
		*(float*)((nint)native + 8) = 1f;
		*(float*)((nint)native + 4) = 1f;
		*(float*)native = 1f;
	}

	public unsafe void Invert()
	{
		Module1.Negate(native, native);
	}

	public unsafe NativeVector3* Pointer
	{
		get
		{
			return native;
		}
	}

	/// <summary>
	/// Passes native as both the first and the second argument, with factor last.
	/// </summary>
	public unsafe void Scale(float factor)
	{
		Module1.Scale(native, native, factor);
	}

	/// <summary>
	/// Length and LengthSquared return what Module1.Length and Module1.LengthSquared give for the
	/// record.
	/// </summary>
	public unsafe float Length()
	{
		return Module1.Length(native);
	}

	public unsafe float LengthSquared()
	{
		return Module1.LengthSquared(native);
	}

	/// <summary>
	/// disposing only decides whether FreeNative is reached through Destroy; the outcome is the
	/// same.
	/// </summary>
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
