using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native helpers of the library: blocks below 4 GiB for the sample buffer, whose address the
/// session keeps in 32 bits, the session's counters, and owned copies of native strings.
/// </summary>
internal static partial class NativeMethods
{
	private const int ProtectReadWrite = 3;
	private const int MapPrivateAnonymous = 0x22;
	private const long LowAddressHint = 0x10000000;

	[DllImport("libc", EntryPoint = "mmap", SetLastError = true)]
	private static extern IntPtr Map(IntPtr address, UIntPtr length, int protection, int flags, int descriptor, IntPtr offset);

	[DllImport("libc", EntryPoint = "munmap")]
	private static extern int Unmap(IntPtr address, UIntPtr length);

	/// <summary>
	/// Maps size zeroed bytes at a low address and returns that address as the session stores it.
	/// Where the hinted range is taken, the kernel maps elsewhere: unmap, move the hint past it, retry.
	/// </summary>
	public static int AllocateLow(int size)
	{
		long step = ((long)size + Environment.SystemPageSize - 1) / Environment.SystemPageSize * Environment.SystemPageSize;
		for (long hint = LowAddressHint; hint + size <= uint.MaxValue; hint += step)
		{
			IntPtr block = Map(new IntPtr(hint), (UIntPtr)(uint)size, ProtectReadWrite, MapPrivateAnonymous, -1, IntPtr.Zero);
			if (block == new IntPtr(-1))
			{
				throw new OutOfMemoryException("mmap failed: " + Marshal.GetLastWin32Error());
			}
			if ((ulong)block.ToInt64() + (ulong)size <= uint.MaxValue)
			{
				return (int)(uint)block.ToInt64();
			}
			Unmap(block, (UIntPtr)(uint)size);
		}
		throw new OutOfMemoryException("no sample buffer below 4 GiB");
	}

	public static void FreeLow(int address, int size)
	{
		Unmap(new IntPtr((long)(uint)address), (UIntPtr)(uint)size);
	}

	public static unsafe int ReadFront(NativeSession* session)
	{
		return session->Front;
	}

	public static unsafe int ReadBack(NativeSession* session)
	{
		return session->Back;
	}

	public static unsafe int ReadStoredCount(NativeSession* session)
	{
		return session->Count;
	}

	public static unsafe int ReadTotal(NativeSession* session)
	{
		return session->Total;
	}

	public static unsafe void Free(void* block)
	{
		Marshal.FreeHGlobal((IntPtr)block);
	}

	public static unsafe void ClearAnsiString(NativeAnsiString* target)
	{
		Free(target->Text);
		target->Text = null;
		target->Length = 0;
	}

	public static unsafe void AssignAnsiString(NativeAnsiString* target, sbyte* text)
	{
		string copy = new string(text);
		ClearAnsiString(target);
		target->Text = (sbyte*)Marshal.StringToHGlobalAnsi(copy);
		target->Length = copy.Length;
	}

	public static unsafe void ClearUnicodeString(NativeUnicodeString* target)
	{
		Free(target->Text);
		target->Text = null;
		target->Length = 0;
	}

	public static unsafe void AssignUnicodeString(NativeUnicodeString* target, char* text)
	{
		string copy = new string(text);
		ClearUnicodeString(target);
		target->Text = (char*)Marshal.StringToHGlobalUni(copy);
		target->Length = copy.Length;
	}
}
