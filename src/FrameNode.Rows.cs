/*
 * Reads sample values from a frame node's interleaved data, with linear interpolation between
 * rows, and clones or unlinks nodes of its doubly linked list.
 */
using System.Runtime.InteropServices;

public partial class FrameNode {
	public int Count {
		get {
			return this.count;
		}
		set {
			this.count = value;
		}
	}
	public unsafe int GetRawValue(int row, int column) {
		// Data is interleaved by row, so with 2 channels, row 3 column 1 is element 3 * 2 + 1 = 7.
		return this.data[row * this.channel + column];
	}
	public unsafe FrameNode Transform(int position, double* first, double* second, [MarshalAs(UnmanagedType.U1)] bool normalize) {
		// Single-channel data reads column 0 for both outputs, so first and second come out equal.
		int column = ((this.channel > 1) ? 1 : 0);
		if (normalize)
		{
			*first = this.GetNormalizedValue(position, 0);
			*second = this.GetNormalizedValue(position, column);
		}
		else
		{
			*first = this.GetRawValue(position, 0);
			*second = this.GetRawValue(position, column);
		}
		return this;
	}
	public unsafe FrameNode Transform(double position, double* first, double* second, [MarshalAs(UnmanagedType.U1)] bool normalize) {
		int row = (int)position;
		double fraction = position - row;
		this.Transform(row, first, second, normalize);
		// Position 2.25 reads rows 2 and 3 and moves each output a quarter of the way toward row
		// 3, while a whole position reads one row only.
		if (fraction > 0.0)
		{
			double nextFirst;
			double nextSecond;
			this.Transform(row + 1, &nextFirst, &nextSecond, normalize);
			*first += (nextFirst - *first) * fraction;
			*second += (nextSecond - *second) * fraction;
		}
		return this;
	}
	public object GetValue() {
		// The shallow clone shares this node's data but is detached from the list.
		FrameNode result = (FrameNode)this.MemberwiseClone();
		result.Previous = null;
		result.Next = null;
		return result;
	}
	/// <summary>
	/// The neighbours are joined to each other before this node's own links are cleared.
	/// </summary>
	unsafe void ReleaseNative() {
		if (this.Previous != null)
		{
			this.Previous.Next = this.Next;
		}
		if (this.Next != null)
		{
			this.Next.Previous = this.Previous;
		}
		this.Previous = null;
		this.Next = null;
		this.data = null;
	}
}
