/*
 * Owns a native BufferDesc block and exposes its first float, a setter for defaults and a
 * Normalize that passes the pointer to Module1.Normalize as both arguments. FreeNative frees the
 * block once and then nulls the pointer, so later Dispose calls do nothing further.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public sealed partial class NativeBuffer3 : IValueProvider, IDisposable
{
	private unsafe BufferDesc* native;

	/// <summary>
	/// Copies the given record into a block of its own.
	/// </summary>
	public unsafe NativeBuffer3(BufferDesc* source)
	{
		native = (BufferDesc*)Marshal.AllocHGlobal(sizeof(BufferDesc));
		*native = *source;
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

	/// <summary>
	/// Passes the current pointer to another NativeBuffer3 constructor.
	/// </summary>
	public unsafe object GetValue()
	{
		return new NativeBuffer3(native);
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
	/// Sets the floats at byte offsets 4 and 0 to 1.
	/// </summary>
	public unsafe void SetDefaults()
	{
		*(float*)((nint)native + 4) = 1f;
		*(float*)native = 1f;
	}

	public unsafe void Normalize()
	{
		Module1.Normalize(native, native);
	}

	public unsafe BufferDesc* Pointer
	{
		get
		{
			return native;
		}
	}

	/// <summary>
	/// Both branches end in FreeNative, because Destroy only calls it.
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
