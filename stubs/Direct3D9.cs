/*
 * Stand-in for Direct3D 9 (Direct3DCreate9, the device made on a window, its D3DCAPS9, surfaces,
 * pixel shaders, D3DX textures loaded from files and the device's texture binding), which does not
 * exist here. The device reports a plain card (vertex and pixel shader 2.0, hardware transform and
 * lighting) with a fixed video memory: surfaces are native blocks taken from it, and a surface past
 * what is left fails with D3DERR_OUTOFVIDEOMEMORY. Calls return HRESULTs where Direct3D does.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static unsafe class Direct3D9
{
	public const int OutOfVideoMemory = unchecked((int)0x8876017C);
	public const int InvalidCall = unchecked((int)0x8876086C);
	public const int Fail = unchecked((int)0x80004005);
	public const int VideoMemory = 256 << 20;
	public const int CapsSize = 304;

	private struct Direct3D
	{
		public uint SdkVersion;
	}

	private struct Device
	{
		public int MemoryLeft;
		public NativeHandle* Texture;
		public uint TextureFlags;
	}

	// A surface's pixels follow this header in the same block.
	private struct Surface
	{
		public Device* Owner;
		public int Size;
	}

	public static NativeContext* Create(uint sdkVersion)
	{
		Direct3D* direct3D = (Direct3D*)Marshal.AllocHGlobal(sizeof(Direct3D));
		direct3D->SdkVersion = sdkVersion;
		return (NativeContext*)direct3D;
	}

	public static int CreateDevice(NativeContext* direct3D, IntPtr window, out NativeRenderer* device)
	{
		device = null;
		if (window == IntPtr.Zero)
		{
			return InvalidCall;
		}
		Device* created = (Device*)Marshal.AllocHGlobal(sizeof(Device));
		created->MemoryLeft = VideoMemory;
		created->Texture = null;
		created->TextureFlags = 0;
		device = (NativeRenderer*)created;
		return 0;
	}

	public static int GetDeviceCaps(NativeRenderer* device, NativeFrameInfo* caps)
	{
		byte* bytes = (byte*)caps;
		for (int index = 0; index < CapsSize; index++)
		{
			bytes[index] = 0;
		}
		*(int*)(bytes + 28) = 0x10000;
		*(uint*)(bytes + 196) = 0xFFFE0200u;
		*(uint*)(bytes + 204) = 0xFFFF0200u;
		return 0;
	}

	public static int CreateSurface(NativeRenderer* device, int size, out NativeHandle* surface)
	{
		surface = null;
		Device* owner = (Device*)device;
		if (size > owner->MemoryLeft)
		{
			return OutOfVideoMemory;
		}
		Surface* created = (Surface*)Marshal.AllocHGlobal(sizeof(Surface) + size);
		created->Owner = owner;
		created->Size = size;
		owner->MemoryLeft -= size;
		surface = (NativeHandle*)created;
		return 0;
	}

	public static NativePixels* GetPixels(NativeHandle* surface)
	{
		return (NativePixels*)((Surface*)surface + 1);
	}

	public static void ReleaseSurface(NativeHandle* surface)
	{
		Surface* released = (Surface*)surface;
		released->Owner->MemoryLeft += released->Size;
		Marshal.FreeHGlobal((IntPtr)released);
	}

	// The shader keeps a native ANSI copy of its text.
	public static int CreatePixelShader(NativeRenderer* device, string text, out NativeHandleInfo* shader)
	{
		shader = (NativeHandleInfo*)Marshal.StringToHGlobalAnsi(text);
		return 0;
	}

	// The image is the file's length followed by its bytes.
	public static int CreateTextureFromFile(NativeRenderer* device, string path, out NativeImage* image)
	{
		image = null;
		if (!File.Exists(path))
		{
			return Fail;
		}
		byte[] bytes = File.ReadAllBytes(path);
		int* block = (int*)Marshal.AllocHGlobal(sizeof(int) + bytes.Length);
		*block = bytes.Length;
		Marshal.Copy(bytes, 0, (IntPtr)(block + 1), bytes.Length);
		image = (NativeImage*)block;
		return 0;
	}

	// Releases a shader or an image.
	public static void Release(void* block)
	{
		Marshal.FreeHGlobal((IntPtr)block);
	}

	public static int SetTexture(NativeRenderer* device, NativeHandle* surface, uint flags)
	{
		((Device*)device)->Texture = surface;
		((Device*)device)->TextureFlags = flags;
		return 0;
	}

	public static NativeHandle* GetTexture(NativeRenderer* device, out uint flags)
	{
		flags = ((Device*)device)->TextureFlags;
		return ((Device*)device)->Texture;
	}
}
