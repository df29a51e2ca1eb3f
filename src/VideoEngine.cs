/*
 * Static holder for the video pipeline: native codec, renderer, filter, stream, context, format
 * and handle pointers, a surface handle, three transform matrices and a ready flag. Callers read
 * the state and raw pointers through accessors and create image surfaces through the CreateSurface
 * overloads. SetState routes a processing unit into the shared context, and Lock and Unlock
 * serialize access.
 */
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
	}
	static void SetView(float x, float y) {
		VideoEngine.view = VideoEngine.CreateView(x, y);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsReady() {
		return VideoEngine.ready;
	}
	/// <summary>
	/// GetState and GetFlags depend only on the ready flag: they give On and 512 when ready, and
	/// Off and 0 otherwise.
	/// </summary>
	public static ToggleState2 GetState() {
		return !VideoEngine.IsReady() ? ToggleState2.Off : ToggleState2.On;
	}
	public static uint GetFlags() {
		return !VideoEngine.IsReady() ? 0u : 512u;
	}
	public static int GetDefaultValue() {
		return 0;
	}
	/// <summary>
	/// Reinterprets the stored IntPtr as a typed pointer without copying anything, so the result is
	/// only as valid as surfaceHandle.
	/// </summary>
	public static unsafe NativeSurfaceHandle* GetHandlePointer() {
		return (NativeSurfaceHandle*)VideoEngine.surfaceHandle.ToPointer();
	}
	public static unsafe NativeRenderer* GetDevicePointer() {
		return VideoEngine.renderer;
	}
	public static unsafe IntPtr GetDeviceHandle() {
		return new IntPtr(VideoEngine.renderer);
	}
	public static unsafe NativeContext* GetContextPointer() {
		return VideoEngine.nativeContext;
	}
	public static unsafe IntPtr GetContextHandle() {
		return new IntPtr(VideoEngine.nativeContext);
	}
	/// <summary>
	/// The shorter overloads fill in defaults: initialize is true when omitted, and 0 is passed as
	/// the final argument of the full form.
	/// </summary>
	public static ImageBuffer CreateSurface(int type, int width, int height, [MarshalAs(UnmanagedType.U1)] bool initialize) {
		return VideoEngine.CreateSurface(type, width, height, initialize, 0);
	}
	public static ImageBuffer CreateSurface(int type, int width, int height) {
		return VideoEngine.CreateSurface(type, width, height, true);
	}
	public static ImageBuffer CreateSurface(int type, SurfaceFormat surfaceFormat, int width, int height) {
		return VideoEngine.CreateSurface(type, surfaceFormat, width, height, true);
	}
	/// <summary>
	/// Prepare runs on the unit first, then the unit becomes context.source, and Apply is called
	/// with the flags only after that assignment.
	/// </summary>
	public static void SetState(IProcessingUnit unit, uint flags) {
		VideoEngine.Prepare(unit);
		VideoEngine.context.source = unit;
		VideoEngine.Apply(flags);
	}
	public static void SetStateDefault(IProcessingUnit unit) {
		VideoEngine.SetState(unit, 0);
	}
	/// <summary>
	/// Monitor-based: each Lock must be paired with an Unlock on the same thread, or Monitor.Exit
	/// throws SynchronizationLockException.
	/// </summary>
	public static void Lock() {
		Monitor.Enter(VideoEngine.syncRoot);
	}
	public static void Unlock() {
		Monitor.Exit(VideoEngine.syncRoot);
	}
	/// <summary>
	/// Transposes the matrix, then appends rows 0 to 3 in order, adding four vectors per call.
	/// </summary>
	public static void AppendRows(List<ColorVector> rows, Matrix4 matrix) {
		matrix.Transpose();
		rows.Add(matrix.GetRow(0));
		rows.Add(matrix.GetRow(1));
		rows.Add(matrix.GetRow(2));
		rows.Add(matrix.GetRow(3));
	}
}
