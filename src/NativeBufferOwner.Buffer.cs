public sealed partial class NativeBufferOwner {
	unsafe void ReleaseBuffer() {
		if (this.buffer != null)
		{
			NativeMethods.Free(this.buffer);
			this.buffer = null;
		}
		return;
	}
	public override void Release() {
		this.ReleaseBuffer();
		return;
	}
	public override void Acquire() {
		return;
	}
}
