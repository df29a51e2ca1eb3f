using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

public partial class VideoEngine {
	static ProcessingContext context;

	static unsafe NativeCodec* codec;

	static unsafe NativeRenderer* renderer;

	static unsafe NativeFilter* filter;

	static unsafe NativeStream* stream;

	static unsafe NativeContext* nativeContext;

	static uint options;

	static unsafe NativeFormat* format;

	static unsafe NativeHandle* handle;

	static int width;

	static int height;

	static IntPtr surfaceHandle;

	static object syncRoot;

	static bool ready;

	static Matrix4 projection;

	static Matrix4 view;

	static Matrix4 world;
	static void SetProjection(float x, float y) {
		VideoEngine.projection = VideoEngine.CreateProjection(x, y);
		return;
	}
	static void SetView(float x, float y) {
		VideoEngine.view = VideoEngine.CreateView(x, y);
		return;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsReady() {
		bool result = VideoEngine.ready;
		return result;
	}
	public static ToggleState2 GetState() {
		ToggleState2 result = (!(VideoEngine.IsReady()) ? ToggleState2.Off : ToggleState2.On);
		return result;
	}
	public static uint GetFlags() {
		uint result = (!(VideoEngine.IsReady()) ? 0u : 512u);
		return result;
	}
	public static int GetDefaultValue() {
		int result = 0;
		return result;
	}
	public static unsafe NativeSurfaceHandle* GetHandlePointer() {
		NativeSurfaceHandle* result = (NativeSurfaceHandle*)VideoEngine.surfaceHandle.ToPointer();
		return result;
	}
	public static unsafe NativeRenderer* GetDevicePointer() {
		NativeRenderer* result = VideoEngine.renderer;
		return result;
	}
	public static unsafe IntPtr GetDeviceHandle() {
		IntPtr result = new IntPtr((void*)VideoEngine.renderer);
		return result;
	}
	public static unsafe NativeContext* GetContextPointer() {
		NativeContext* result = VideoEngine.nativeContext;
		return result;
	}
	public static unsafe IntPtr GetContextHandle() {
		IntPtr result = new IntPtr((void*)VideoEngine.nativeContext);
		return result;
	}
	public static ImageBuffer CreateSurface(int type, int width, int height, [MarshalAs(UnmanagedType.U1)] bool initialize) {
		ImageBuffer result = VideoEngine.CreateSurface(type, width, height, initialize, 0);
		return result;
	}
	public static ImageBuffer CreateSurface(int type, int width, int height) {
		ImageBuffer result = VideoEngine.CreateSurface(type, width, height, true);
		return result;
	}
	public static ImageBuffer CreateSurface(int type, SurfaceFormat surfaceFormat, int width, int height) {
		ImageBuffer result = VideoEngine.CreateSurface(type, surfaceFormat, width, height, true);
		return result;
	}
	public static void SetState(IProcessingUnit unit, uint flags) {
		VideoEngine.Prepare(unit);
		VideoEngine.context.source = unit;
		VideoEngine.Apply(flags);
		return;
	}
	public static void SetStateDefault(IProcessingUnit unit) {
		VideoEngine.SetState(unit, 0);
		return;
	}
	public static void Lock() {
		Monitor.Enter(VideoEngine.syncRoot);
		return;
	}
	public static void Unlock() {
		Monitor.Exit(VideoEngine.syncRoot);
		return;
	}
	public static void AppendRows(List<ColorVector> rows, Matrix4 matrix) {
		matrix.Transpose();
		rows.Add(matrix.GetRow(0));
		rows.Add(matrix.GetRow(1));
		rows.Add(matrix.GetRow(2));
		rows.Add(matrix.GetRow(3));
		return;
	}
}
