/*
 * The native-memory, vector and sample helpers that Module1.cs and the vector classes call. The
 * vector records are read as System.Numerics types of the same layout. Sample slots are 32 bits,
 * and the sample buffer's address is the 32-bit int the session keeps, read back through uint.
 */
using System;
using System.Numerics;

internal partial class Module1
{
	#region Vectors and matrices

	internal static unsafe void Normalize(NativeVector4* result, NativeVector4* vector)
	{
		*(Vector4*)result = Vector4.Normalize(*(Vector4*)vector);
	}

	internal static unsafe void Normalize(BufferDesc* result, BufferDesc* vector)
	{
		*(Vector2*)result = Vector2.Normalize(*(Vector2*)vector);
	}

	internal static unsafe void Negate(NativeVector3* result, NativeVector3* vector)
	{
		*(Vector3*)result = -*(Vector3*)vector;
	}

	internal static unsafe void Scale(NativeVector3* result, NativeVector3* vector, float factor)
	{
		*(Vector3*)result = *(Vector3*)vector * factor;
	}

	internal static unsafe float Length(NativeVector3* vector)
	{
		return ((Vector3*)vector)->Length();
	}

	internal static unsafe float LengthSquared(NativeVector3* vector)
	{
		return ((Vector3*)vector)->LengthSquared();
	}

	/// <summary>
	/// Rotation by radians about the axis (x, y, z), for row vectors.
	/// </summary>
	internal static unsafe void SetRotation(Matrix* matrix, float radians, float x, float y, float z)
	{
		*(Matrix4x4*)matrix = Matrix4x4.CreateFromAxisAngle(Vector3.Normalize(new Vector3(x, y, z)), radians);
	}

	/// <summary>
	/// Left-handed off-centre perspective projection, parameters in the order left, right, bottom,
	/// top, near plane, far plane.
	/// </summary>
	internal static unsafe void SetPerspectiveOffCenter(Matrix* matrix, float left, float right, float bottom, float top, float nearPlane, float farPlane)
	{
		*(Matrix4x4*)matrix = new Matrix4x4(
			2 * nearPlane / (right - left), 0, 0, 0,
			0, 2 * nearPlane / (top - bottom), 0, 0,
			(left + right) / (left - right), (top + bottom) / (bottom - top), farPlane / (farPlane - nearPlane), 1,
			0, 0, nearPlane * farPlane / (nearPlane - farPlane), 0);
	}

	internal static unsafe void Multiply(Matrix* first, Matrix* second)
	{
		*(Matrix4x4*)first = *(Matrix4x4*)first * *(Matrix4x4*)second;
	}

	internal static unsafe void Invert(Matrix* matrix)
	{
		Matrix4x4.Invert(*(Matrix4x4*)matrix, out *(Matrix4x4*)matrix);
	}

	#endregion

	#region Sample ring buffer

	/// <summary>
	/// Free room in samples: capacity less the stored count.
	/// </summary>
	internal static unsafe int GetFreeRoom(NativeSession* session)
	{
		return session->Capacity - session->Count;
	}

	private static unsafe int* Slots(int address)
	{
		return (int*)(uint)address;
	}

	internal static unsafe void FillBytes(int address, int value, uint byteCount)
	{
		byte* bytes = (byte*)Slots(address);
		for (uint i = 0; i < byteCount; i++)
		{
			bytes[i] = (byte)value;
		}
	}

	/// <summary>
	/// Copies count bytes from the buffer address into destination, which holds destinationSize.
	/// </summary>
	internal static unsafe void CopyFromSlots(void* destination, uint destinationSize, int address, uint count)
	{
		if (count > destinationSize)
		{
			throw new ArgumentOutOfRangeException("count");
		}
		Buffer.MemoryCopy(Slots(address), destination, destinationSize, count);
	}

	/// <summary>
	/// 24-bit little-endian samples into the high three bytes of each slot.
	/// </summary>
	internal static unsafe void Write24BitSamples(int address, byte* samples, int count)
	{
		int* slot = Slots(address);
		for (int i = 0; i < count; i++, samples += 3)
		{
			slot[i] = samples[0] << 8 | samples[1] << 16 | samples[2] << 24;
		}
	}

	internal static unsafe void Write16BitSamples(int address, void* samples, int count, bool bigEndian)
	{
		int* slot = Slots(address);
		ushort* source = (ushort*)samples;
		for (int i = 0; i < count; i++)
		{
			ushort sample = bigEndian ? (ushort)(source[i] << 8 | source[i] >> 8) : source[i];
			slot[i] = sample << 16;
		}
	}

	/// <summary>
	/// Unsigned 8-bit samples, centred on zero, into the high byte of each slot.
	/// </summary>
	internal static unsafe void Write8BitSamples(int address, void* samples, int count, bool bigEndian)
	{
		int* slot = Slots(address);
		byte* source = (byte*)samples;
		for (int i = 0; i < count; i++)
		{
			slot[i] = (source[i] - 128) << 24;
		}
	}

	internal static unsafe void Write32BitSamples(int address, void* samples, int count, bool bigEndian)
	{
		int* slot = Slots(address);
		uint* source = (uint*)samples;
		for (int i = 0; i < count; i++)
		{
			uint sample = source[i];
			slot[i] = (int)(bigEndian ? sample >> 24 | (sample >> 8 & 0xFF00) | (sample << 8 & 0xFF0000) | sample << 24 : sample);
		}
	}

	#endregion

	#region Owned members, items and iterators

	internal static unsafe void ReleaseOwned(k6* member)
	{
		NativeMethods.Free(member->Owned);
		member->Owned = null;
	}

	internal static unsafe void ReleaseOwned(v7* member)
	{
		NativeMethods.Free(member->Owned);
		member->Owned = null;
	}

	internal static unsafe void ReleaseOwned(tt* member)
	{
		NativeMethods.Free(member->Owned);
		member->Owned = null;
	}

	internal static unsafe void CopyFloats(float* destination, uint count, float* value)
	{
		CopyFloats(destination, count, value, default(i7));
	}

	internal static unsafe void ReleaseOwned(wg* item)
	{
		NativeMethods.Free(item->Owned);
		item->Owned = null;
	}

	internal static unsafe void* GetItem(adp* holder)
	{
		return holder->Item;
	}

	internal static unsafe void FreeHolder(adp* holder)
	{
		NativeMethods.Free(holder);
	}

	/// <summary>
	/// Advances the iterator by offset 2-byte characters.
	/// </summary>
	internal static unsafe void Advance(eq* iterator, int offset)
	{
		iterator->Position += offset * 2;
	}

	internal static unsafe void Link(li* list, wg* item, adp* parent)
	{
		parent->Item = item;
		list->Last = parent;
	}

	internal static unsafe void SetParent(void* item, void* parent)
	{
		((wg*)item)->Parent = parent;
	}

	#endregion
}
