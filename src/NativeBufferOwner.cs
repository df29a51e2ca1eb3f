/*
 * Releases a native buffer on disposal. The finally blocks make base.Dispose run with the same
 * disposing flag even if releasing the buffer throws.
 */
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

public sealed partial class NativeBufferOwner : DisposableBase {
	unsafe NativeBuffer* buffer;
	void Destroy() {
		this.ReleaseBuffer();
	}
	protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing)
		{
			try
			{
				this.Destroy();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			try
			{
				this.ReleaseBuffer();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}
}
