/*
 * DeviceInfo is a plain holder of device properties. NativeFrameReader keeps a static buffer
 * filled by Direct3D9.GetDeviceCaps in Initialize, then answers each query by reading an int at a
 * fixed byte offset in it and testing bits or splitting bytes. Initialize must run before any
 * query and no query may follow Release, since every reader dereferences the buffer directly.
 */
using System;

public class DeviceInfo
{
	private string name;
	private string description;
	private string devicePath;
	private long identifier;
	private uint index;
	private uint subIndex;
	private uint flags;
	private ValueType tag;
	private bool isDefault;
	private ValueType state;

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	public long Identifier
	{
		get { return identifier; }
		set { identifier = value; }
	}

	public uint Index
	{
		get { return index; }
		set { index = value; }
	}

	public ValueType Tag
	{
		get { return tag; }
		set { tag = value; }
	}

	public bool IsDefault
	{
		get { return isDefault; }
		set { isDefault = value; }
	}
}

public class NativeFrameReader
{
	private static unsafe NativeFrameInfo* frameInfo;
	private static unsafe NativeRenderer* renderer;

	public static unsafe void Initialize(NativeRenderer* device)
	{
		renderer = device;
		frameInfo = (NativeFrameInfo*)System.Runtime.InteropServices.Marshal.AllocHGlobal(Direct3D9.CapsSize);
		int hr = Direct3D9.GetDeviceCaps(device, frameInfo);
		if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "GetDeviceCaps failed");
	}

	public static unsafe void Release()
	{
		if (frameInfo != null)
		{
			NativeMethods.Free((void*)frameInfo);
			frameInfo = null;
		}
	}

	public static unsafe bool IsInterlaced()
	{
		int flags = *(int*)((byte*)frameInfo + 32);
		int mode = *(int*)((byte*)frameInfo + 60);
		if ((flags & 0x800) == 0)
			return false;
		if ((mode & 0x100) == 0 && (mode & 0x2) != 0)
			return false;
		return true;
	}

	public static unsafe bool IsKeyFrame()
	{
		return (*(int*)((byte*)frameInfo + 12) & 0x20000000) != 0;
	}

	public static unsafe bool HasExtendedData()
	{
		return (*(int*)((byte*)frameInfo + 16) & 0x200) != 0;
	}

	public static unsafe float GetSecondaryRate()
	{
		int raw = *(int*)((byte*)frameInfo + 204);
		// The high byte becomes the whole part and the low byte the fraction, written after the
		// point as decimal digits: major 2 and minor 15 make divisor 100 and give 2.15, while a
		// minor of 0 gives just the major.
		float major = (raw & 0xFF00) >> 8;
		float minor = raw & 0xFF;
		float divisor = 1f;
		while ((double)minor / divisor >= 1d)
			divisor = (float)(divisor * 10d);
		return (float)(major + (double)minor / divisor);
	}

	public static unsafe float GetPrimaryRate()
	{
		// Whenever IsUsable is true, the result is fixed at 2 without reading the buffer.
		if (IsUsable())
			return 2f;

		int raw = *(int*)((byte*)frameInfo + 196);
		float major = (raw & 0xFF00) >> 8;
		float minor = raw & 0xFF;
		float divisor = 1f;
		while ((double)minor / divisor >= 1d)
			divisor = (float)(divisor * 10d);
		return (float)(major + (double)minor / divisor);
	}

	public static unsafe bool IsUsable()
	{
		return (*(int*)((byte*)frameInfo + 28) & 0x10000) == 0
			|| (uint)*(int*)((byte*)frameInfo + 196) < 0xFFFE0000u;
	}
}
