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
	public unsafe void SetValue(int id, long value) {
		Module1.PushSamples(this.session, id, value);
		return;
	}
	public unsafe void Flush() {
		Module1.ResetCounters(this.session);
		return;
	}
	public unsafe int ReadPrimaryValue() {
		int result = NativeMethods.SessionReadPrimary(this.session);
		return result;
	}
	public unsafe int ReadSecondaryValue() {
		int result = NativeMethods.SessionReadSecondary(this.session);
		return result;
	}
	public unsafe int ReadTertiaryValue() {
		int result = NativeMethods.SessionReadTertiary(this.session);
		return result;
	}
	public unsafe int ReadQuaternaryValue() {
		int result = NativeMethods.SessionReadQuaternary(this.session);
		return result;
	}
	protected virtual void Dispose3([MarshalAs(UnmanagedType.U1)] bool disposing) {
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
		this.Dispose3(true);
		GC.SuppressFinalize(this);
		return;
	}
}
