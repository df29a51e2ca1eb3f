public sealed partial class NativeBufferOwner {
	unsafe void ReleaseBuffer() {
		if (this.buffer != null)
		{
			NativeMethods.Free(this.buffer);
			this.buffer = null;
		}
	}
	/// <summary>
	/// Release frees and nulls the buffer, so a repeated call finds null and does nothing.
	/// </summary>
	public override void Release() {
		this.ReleaseBuffer();
	}
	public override void Acquire() {
	}
}
