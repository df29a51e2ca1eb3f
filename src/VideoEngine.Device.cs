/*
 * Creates a Direct3D device on a window and keeps it with the window, size and a new lock object
 * in VideoEngine's static fields; Prepare and Apply then unbind or bind the shared context's
 * source surface on that device.
 */
using System;
using System.Runtime.InteropServices;

public partial class VideoEngine {
	public static unsafe void Initialize(IntPtr window, int width, int height) {
		NativeContext* direct3D = Direct3D9.Create(32);
		NativeRenderer* device;
		// Direct3D9.CreateDevice refuses a zero window handle with a negative HRESULT.
		int hr = Direct3D9.CreateDevice(direct3D, window, out device);
		if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "Direct3D device creation failed");
		NativeFrameReader.Initialize(device);
		VideoEngine.nativeContext = direct3D;
		VideoEngine.renderer = device;
		VideoEngine.surfaceHandle = window;
		VideoEngine.width = width;
		VideoEngine.height = height;
		VideoEngine.syncRoot = new object();
		// ready is assigned last, after every other field.
		VideoEngine.ready = true;
	}
	static Matrix4 CreateProjection(float x, float y) {
		Matrix4 result = new Matrix4();
		result.SetPerspective(0, x, 0, y, 1, 1000);
		return result;
	}
	static Matrix4 CreateView(float x, float y) {
		return new Matrix4();
	}
	public static unsafe ImageBuffer CreateSurface(int type, int width, int height, [MarshalAs(UnmanagedType.U1)] bool initialize, int format) {
		// One byte per pixel whatever the format: 640 by 480 gives 307,200 bytes.
		int length = width * height;
		byte* block = (byte*)Marshal.AllocHGlobal(length);
		if (initialize)
		{
			for (int index = 0; index < length; index++)
			{
				block[index] = 0;
			}
		}
		ImageBuffer result = new ManagedImageBuffer((SeverityLevel)type, format, format == 0, block, width, height);
		Marshal.FreeHGlobal((IntPtr)block);
		return result;
	}
	public static ImageBuffer CreateSurface(int type, SurfaceFormat surfaceFormat, int width, int height, [MarshalAs(UnmanagedType.U1)] bool initialize) {
		return VideoEngine.CreateSurface(type, width, height, initialize, surfaceFormat.Value);
	}
	static unsafe void Prepare(IProcessingUnit unit) {
		// Clears the binding (null surface, flags 0) when the unit is not the context's current
		// source.
		if (VideoEngine.context.source != unit)
		{
			int hr = Direct3D9.SetTexture(VideoEngine.renderer, null, 0);
			if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "SetTexture failed");
		}
	}
	static unsafe void Apply(uint flags) {
		// Binds whatever surface context.source returns, with the caller's flags.
		int hr = Direct3D9.SetTexture(VideoEngine.renderer, VideoEngine.context.source.GetSurface(), flags);
		if (hr < 0) ErrorThrower.ThrowOnFailure(hr, "SetTexture failed");
	}
}
