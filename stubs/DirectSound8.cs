/*
 * Stand-in for the DirectSound 8 sound device (DirectSoundCreate8 with a cooperative level on an
 * owner window, and the secondary buffer's Play, Stop, GetCurrentPosition, SetCurrentPosition,
 * Lock and Release), which does not exist here. A sound buffer is a native block of its byte
 * size; while it plays, its play cursor advances with the WinMM stand-in's clock at the bytes
 * per second of its format and wraps at the buffer's end.
 */
using System;
using System.Runtime.InteropServices;

internal static unsafe class DirectSound8
{
	public const int InvalidParam = unchecked((int)0x80070057);

	private struct Device
	{
		public void* Window;
	}

	private struct Buffer
	{
		public byte* Data;
		public int Size;
		public int BytesPerSecond;
		public uint Position;
		public uint StartTime;
		public bool Playing;
	}

	public static int CreateDevice(NativeSurfaceHandle* window, NativeSoundDevice** device)
	{
		if (window == null)
			return InvalidParam;
		Device* created = (Device*)Marshal.AllocHGlobal(sizeof(Device));
		created->Window = window;
		*device = (NativeSoundDevice*)created;
		return 0;
	}

	public static void ReleaseDevice(NativeSoundDevice* device)
	{
		Marshal.FreeHGlobal((IntPtr)device);
	}

	public static int CreateSoundBuffer(NativeSoundDevice* device, AudioFormat format, int bytes, NativeSoundBuffer** buffer)
	{
		Buffer* created = (Buffer*)Marshal.AllocHGlobal(sizeof(Buffer));
		created->Data = (byte*)Marshal.AllocHGlobal(bytes);
		created->Size = bytes;
		created->BytesPerSecond = format.SamplesPerSecond * format.BitsPerSample / 8 * format.Channels;
		created->Position = 0;
		created->Playing = false;
		*buffer = (NativeSoundBuffer*)created;
		return 0;
	}

	public static void ReleaseBuffer(NativeSoundBuffer* buffer)
	{
		Marshal.FreeHGlobal((IntPtr)((Buffer*)buffer)->Data);
		Marshal.FreeHGlobal((IntPtr)buffer);
	}

	private static uint Cursor(Buffer* buffer)
	{
		if (!buffer->Playing)
			return buffer->Position;
		long elapsed = NativeMethods.GetTimeMilliseconds() - buffer->StartTime;
		return (uint)((buffer->Position + elapsed * buffer->BytesPerSecond / 1000) % buffer->Size);
	}

	public static int Play(NativeSoundBuffer* buffer)
	{
		Buffer* target = (Buffer*)buffer;
		if (!target->Playing)
		{
			target->StartTime = NativeMethods.GetTimeMilliseconds();
			target->Playing = true;
		}
		return 0;
	}

	public static int Stop(NativeSoundBuffer* buffer)
	{
		Buffer* target = (Buffer*)buffer;
		target->Position = Cursor(target);
		target->Playing = false;
		return 0;
	}

	public static int GetCurrentPosition(NativeSoundBuffer* buffer, uint* playCursor)
	{
		*playCursor = Cursor((Buffer*)buffer);
		return 0;
	}

	public static int SetCurrentPosition(NativeSoundBuffer* buffer, uint position)
	{
		Buffer* target = (Buffer*)buffer;
		target->Position = position;
		target->StartTime = NativeMethods.GetTimeMilliseconds();
		return 0;
	}

	public static int Lock(NativeSoundBuffer* buffer, uint offset, uint bytes, void** first, uint* firstBytes, void** second, uint* secondBytes)
	{
		Buffer* target = (Buffer*)buffer;
		uint tail = (uint)target->Size - offset;
		*first = target->Data + offset;
		if (bytes <= tail)
		{
			*firstBytes = bytes;
			*second = null;
			*secondBytes = 0;
		}
		else
		{
			*firstBytes = tail;
			*second = target->Data;
			*secondBytes = bytes - tail;
		}
		return 0;
	}
}
