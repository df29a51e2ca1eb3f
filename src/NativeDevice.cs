/*
 * Wraps a NativeSession allocated in unmanaged memory, holding a sample rate and a buffer of
 * capacity four-byte slots. Push, flush and read calls are forwarded to native functions with that
 * session.
 */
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
		// Buffer size is capacity * 4 bytes, so 1024 gives 4096. The product is computed in int
		// and, unchecked, wraps for capacity above 536870911.
		this.session->Buffer = NativeMethods.AllocateLow(capacity * 4);
		this.session->Capacity = capacity;
		this.session->Rate = samplesPerSecond;
	}
	/// <summary>
	/// Frees the buffer with the same capacity * 4 size used to allocate it, then frees the session
	/// struct and nulls the pointer, so a second call does nothing.
	/// </summary>
	unsafe void Destroy() {
		if (this.session != null)
		{
			NativeMethods.FreeLow(this.session->Buffer, this.session->Capacity * 4);
			Marshal.FreeHGlobal((IntPtr)this.session);
			this.session = null;
		}
	}
	void Close() {
		this.Dispose();
	}
	public unsafe void PushSamples(int count, long timestamp) {
		Module1.PushSamples(this.session, count, timestamp);
	}
	public unsafe void Flush() {
		Module1.ResetCounters(this.session);
	}
	public unsafe int ReadFront() {
		return NativeMethods.ReadFront(this.session);
	}
	public unsafe int ReadBack() {
		return NativeMethods.ReadBack(this.session);
	}
	public unsafe int ReadStoredCount() {
		return NativeMethods.ReadStoredCount(this.session);
	}
	public unsafe int ReadTotal() {
		return NativeMethods.ReadTotal(this.session);
	}
	/// <summary>
	/// The false branch goes through Close, which calls Dispose() and so reaches Destroy as well.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing)
		{
			this.Destroy();
		}
		else
		{
			this.Close();
		}
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
