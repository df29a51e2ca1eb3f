/*
 * Frame record holding a native int pointer, a channel, a timestamp, a scale and a key-frame flag.
 * Its public Previous and Next links chain frames into a doubly linked list. Both disposal paths
 * end in ReleaseNative.
 */
using System;
using System.Runtime.InteropServices;

public partial class FrameNode : IValueProvider, IDisposable {
	int channel;

	int count;

	long timestamp;

	int size;

	unsafe int* data;

	public FrameNode Previous;

	public FrameNode Next;

	bool keyFrame;

	bool locked;

	int length;

	long duration;

	float scale;

	public FrameNode() {
	}
	void Destroy() {
		this.ReleaseNative();
	}
	public int Channel {
		get {
			return this.channel;
		}
		set {
			this.channel = value;
		}
	}
	public long Timestamp {
		get {
			return this.timestamp;
		}
		set {
			this.timestamp = value;
		}
	}
	public unsafe int* Data {
		get {
			return this.data;
		}
		set {
			this.data = value;
		}
	}
	public bool IsKeyFrame {
		[return: MarshalAs(UnmanagedType.U1)]
		get {
			return this.keyFrame;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set {
			this.keyFrame = value;
		}
	}
	/// <summary>
	/// Divides the raw value by int.MaxValue, so a raw value of int.MaxValue gives 1.0 and
	/// 1073741823 gives about 0.5.
	/// </summary>
	public double GetNormalizedValue(int row, int column) {
		return this.GetRawValue(row, column) / (double)int.MaxValue;
	}
	/// <summary>
	/// Both Transform overloads forward to the four-argument form, with true as the last argument.
	/// </summary>
	public unsafe FrameNode Transform(double position, double* first, double* second) {
		return this.Transform(position, first, second, true);
	}
	public unsafe FrameNode Transform(int position, double* first, double* second) {
		return this.Transform(position, first, second, true);
	}
	public float Scale {
		get {
			return this.scale;
		}
		set {
			this.scale = value;
		}
	}
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing)
		{
			this.Destroy();
		}
		else
		{
			this.ReleaseNative();
		}
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
