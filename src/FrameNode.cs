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
		return;
	}
	void Destroy() {
		this.ReleaseNative();
		return;
	}
	public int Channel {
		get {
			int result = this.channel;
			return result;
		}
		set {
			this.channel = value;
			return;
		}
	}
	public long Timestamp {
		get {
			long result = this.timestamp;
			return result;
		}
		set {
			this.timestamp = value;
			return;
		}
	}
	public unsafe int* Data {
		get {
			int* result = this.data;
			return result;
		}
		set {
			this.data = value;
			return;
		}
	}
	public bool IsKeyFrame {
		[return: MarshalAs(UnmanagedType.U1)]
		get {
			bool result = this.keyFrame;
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set {
			this.keyFrame = value;
			return;
		}
	}
	public double GetNormalizedValue(int row, int column) {
		double result = this.GetRawValue(row, column) / 2147483647.0;
		return result;
	}
	public unsafe FrameNode Transform(double position, double* first, double* second) {
		FrameNode result = this.Transform(position, first, second, true);
		return result;
	}
	public unsafe FrameNode Transform(int position, double* first, double* second) {
		FrameNode result = this.Transform(position, first, second, true);
		return result;
	}
	public float Scale {
		get {
			float result = this.scale;
			return result;
		}
		set {
			this.scale = value;
			return;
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
		return;
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
		return;
	}
}
