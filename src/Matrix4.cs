/*
 * Owns a native 4x4 float matrix stored as four 16-byte rows of four floats. Rotation,
 * perspective, multiply and invert calls forward the same block to Module1 helpers, while GetRow
 * and ToString read rows directly by offset. Release frees the block and clears the pointer, so a
 * second Dispose does nothing further.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public sealed partial class Matrix4 : IValueProvider, IDisposable
{
	private unsafe NativeMatrix* native;

	public unsafe Matrix4()
	{
		native = (NativeMatrix*)Marshal.AllocHGlobal(sizeof(NativeMatrix));
		*(System.Numerics.Matrix4x4*)native = System.Numerics.Matrix4x4.Identity;
	}

	/// <summary>
	/// Copies the given matrix into a block of its own.
	/// </summary>
	public unsafe Matrix4(Matrix* source)
	{
		native = (NativeMatrix*)Marshal.AllocHGlobal(sizeof(NativeMatrix));
		*(Matrix*)native = *source;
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

	public unsafe object GetValue()
	{
		return new Matrix4(Pointer);
	}

	public unsafe void RotateDegrees(float degrees, float x, float y, float z)
	{
		// Converts degrees to radians by multiplying by pi/180 before the call, so 90 becomes
		// about 1.5708.
		Module1.SetRotation((Matrix*)native, (float)(degrees * 0.01745329238474369), x, y, z);
	}

	public unsafe void SetPerspective(float left, float right, float bottom, float top, float nearPlane, float farPlane)
	{
		Module1.SetPerspectiveOffCenter((Matrix*)native, left, right, top, bottom, nearPlane, farPlane);
	}

	public unsafe void MultiplySelf()
	{
		// Passes the matrix as both operands.
		Module1.Multiply((Matrix*)native, (Matrix*)native);
	}

	public unsafe void Transpose()
	{
		*(System.Numerics.Matrix4x4*)native = System.Numerics.Matrix4x4.Transpose(*(System.Numerics.Matrix4x4*)native);
	}

	public unsafe void InvertSelf()
	{
		Module1.Invert((Matrix*)native);
	}

	/// <summary>
	/// Row r starts at byte r * 16, so row 2 covers bytes 32 to 44. row is not checked, so it must
	/// stay within 0 to 3. The four values are copied into a new ColorVector.
	/// </summary>
	public unsafe ColorVector GetRow(int row)
	{
		return new ColorVector(*(float*)((nint)native + row * 16), *(float*)((nint)native + row * 16 + 4), *(float*)((nint)native + row * 16 + 8), *(float*)((nint)native + row * 16 + 12));
	}

	public unsafe Matrix* Pointer
	{
		get
		{
			return (Matrix*)native;
		}
	}

	/// <summary>
	/// Prints each row as four values right-aligned in 12-character fields, between two dashed
	/// lines.
	/// </summary>
	public unsafe override string ToString()
	{
		string text = "--------\n";
		for (int row = 0; row < 4; row++)
		{
			object[] array = new object[4];
			array[0] = *(float*)((nint)native + row * 16);
			array[1] = *(float*)((nint)native + row * 16 + 4);
			array[2] = *(float*)((nint)native + row * 16 + 8);
			array[3] = *(float*)((nint)native + row * 16 + 12);
			text += string.Format("{0, 12}, {1, 12}, {2, 12}, {3, 12}\n", array);
		}
		text += "--------";
		return text;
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
