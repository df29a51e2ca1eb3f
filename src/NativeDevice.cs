using System;
using System.Runtime.InteropServices;
using System.Windows;

public partial class NativeDevice : IDisposable {
	unsafe NativeSession* session;

	uint flags;

	uint status;
	public unsafe NativeDevice(int capacity, int samplesPerSecond) {
		this.session = (NativeSession*)Marshal.AllocHGlobal(sizeof(NativeSession));
		*this.session = new NativeSession();
		this.session->Buffer = NativeMethods.AllocateLow(capacity * 4);
		this.session->Capacity = capacity;
		this.session->Rate = samplesPerSecond;
		return;
	}
	unsafe void Destroy() {
		if (this.session != null)
		{
			NativeMethods.FreeLow(this.session->Buffer, this.session->Capacity * 4);
			Marshal.FreeHGlobal((IntPtr)this.session);
			this.session = null;
		}
		return;
	}
	void Close() {
		this.Dispose();
		return;
	}
	public unsafe void PushSamples(int count, long timestamp) {
		Module1.PushSamples(this.session, count, timestamp);
		return;
	}
	public unsafe void Flush() {
		Module1.ResetCounters(this.session);
		return;
	}
	public unsafe int ReadFront() {
		int result = NativeMethods.ReadFront(this.session);
		return result;
	}
	public unsafe int ReadBack() {
		int result = NativeMethods.ReadBack(this.session);
		return result;
	}
	public unsafe int ReadStoredCount() {
		int result = NativeMethods.ReadStoredCount(this.session);
		return result;
	}
	public unsafe int ReadTotal() {
		int result = NativeMethods.ReadTotal(this.session);
		return result;
	}
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing)
		{
			this.Destroy();
		}
		else
		{
			this.Close();
		}
		return;
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
		return;
	}
}
