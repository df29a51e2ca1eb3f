/*
 * Tests the frame list node and the sound output. A FrameNode is read as rows of samples, copied,
 * and unlinked on disposal. Queued frames reach the device buffer at the format's sample width. A
 * write that does not fit before the play cursor waits, then wraps past the buffer end. TestOutput
 * services the buffers by hand, and HoldCursor pins the play cursor so the free room stays fixed
 * between services.
 */
using System;
using System.Threading;
using Xunit;

public unsafe class AudioTests
{
	// A SoundOutput whose worker thread has already finished, so Start(source) does not start
	// PlaybackLoop (its catch block names WPF, which Mono lacks); the test services by hand.
	sealed class TestOutput : SoundOutput
	{
		public TestOutput() : base(VideoEngine.GetHandlePointer())
		{
			workerThread = new Thread(() => { });
			workerThread.Start();
			workerThread.Join();
		}

		public void Service() { ServiceBuffers(this); }

		public int Streams { get { return activeBuffers.Count; } }

		/// <summary>
		/// Shutdown counts only when both the worker thread and the native handle are cleared.
		/// </summary>
		public bool IsShutDown { get { return workerThread == null && nativeHandle == null; } }

		// Holds the play cursor of the first stream's device buffer at a position.
		public NativeSoundBuffer* HoldCursor(uint position)
		{
			// Stopping the buffer before moving the cursor keeps the cursor from advancing between
			// the test's service calls.
			NativeSoundBuffer* buffer = (NativeSoundBuffer*)NativeFields.Read(activeBuffers.First.Value, "nativeBuffer");
			DirectSound8.Stop(buffer);
			DirectSound8.SetCurrentPosition(buffer, position);
			return buffer;
		}
	}

	static byte* DeviceBytes(NativeSoundBuffer* buffer)
	{
		void* first, second;
		uint firstBytes, secondBytes;
		// Locking one byte at offset 0 gives a pointer to the start of the device buffer; the
		// second region is ignored.
		DirectSound8.Lock(buffer, 0, 1, &first, &firstBytes, &second, &secondBytes);
		return (byte*)first;
	}

	[Fact]
	public void FrameNodeReadsRowsAndUnlinks()
	{
		int* data = stackalloc int[] { 0, int.MaxValue, 100, -100 };
		FrameNode previous = new FrameNode();
		FrameNode next = new FrameNode();
		FrameNode node = new FrameNode { Channel = 2, Data = data, Count = 2, Previous = previous, Next = next };
		previous.Next = node;
		next.Previous = node;
		double first, second;

		// At 0 the values come from the first frame, with the second channel scaled by
		// int.MaxValue to 1.0. At 0.5 with false they are the unscaled midpoints of the two
		// frames: (0+100)/2 = 50 and (int.MaxValue-100)/2.
		Assert.Same(node, node.Transform(0, &first, &second));
		Assert.Equal(0.0, first);
		Assert.Equal(1.0, second);
		node.Transform(0.5, &first, &second, false);
		Assert.Equal(50.0, first);
		Assert.Equal((int.MaxValue - 100) / 2.0, second);

		// The copy is not linked into the list; GetRawValue(1, 1) reads frame 1, channel 1, which
		// is -100.
		FrameNode copy = (FrameNode)node.GetValue();
		Assert.Null(copy.Previous);
		Assert.Equal(-100, copy.GetRawValue(1, 1));

		// Disposing splices the node out, so its neighbours point at each other, and frees its
		// data.
		node.Dispose();
		Assert.Same(next, previous.Next);
		Assert.Same(previous, next.Previous);
		Assert.True(node.Data == null);
	}

	[Fact]
	public void OutputWritesQueuedFramesAtSampleWidth()
	{
		// SoundOutput takes the engine's handle pointer, so the engine must be initialized first.
		VideoEngine.Initialize(new IntPtr(1), 640, 480);
		SoundOutBase shared = SoundOutProvider.GetInstance();
		Assert.IsType<SoundOutput>(shared);
		Assert.Same(shared, SoundOutProvider.GetInstance());

		TestOutput output = new TestOutput();
		AudioFormat format = new AudioFormat { SamplesPerSecond = 8000, BitsPerSample = 16, Channels = 2 };
		output.SetFormat(format);
		Assert.Equal(format, output.GetFormat());

		object source = new object();
		output.Start(source);
		Assert.Equal(1, output.Streams);
		NativeSoundBuffer* buffer = output.HoldCursor(0);
		// With 16-bit output each sample keeps its top 16 bits: 0x12345678 gives 0x1234, and
		// -0x10000 (0xFFFF0000) gives 0xFFFF, which is -1.
		int* data = stackalloc int[] { 0x12345678, -0x10000 };
		output.WriteData(source, new FrameNode { Channel = 2, Data = data, Count = 1 });
		output.Service();
		short* written = (short*)DeviceBytes(buffer);
		Assert.Equal(0x1234, written[0]);
		Assert.Equal(-1, written[1]);

		output.Stop(source);
		Assert.Equal(0, output.Streams);
		// The stream started here is still active when Dispose runs, so Dispose must remove it as
		// well as stop the output.
		output.Start(new object());
		output.Dispose();
		Assert.Equal(0, output.Streams);
		Assert.True(output.IsShutDown);
	}

	[Fact]
	public void OutputWrapsAtDeviceBufferEnd()
	{
		VideoEngine.Initialize(new IntPtr(1), 640, 480);
		TestOutput output = new TestOutput();
		output.SetFormat(new AudioFormat { SamplesPerSecond = 1000, BitsPerSample = 8, Channels = 1 });
		object source = new object();
		output.Start(source);
		NativeSoundBuffer* buffer = output.HoldCursor(0);
		// The device buffer holds 1000 bytes here, so 990 bytes of silence leave 10 bytes before
		// the end.
		int* silence = stackalloc int[990];
		int* loud = stackalloc int[20];
		for (int i = 0; i < 20; i++)
			loud[i] = 0x7F000000;

		output.WriteData(source, new FrameNode { Channel = 1, Data = silence, Count = 990 });
		output.WriteData(source, new FrameNode { Channel = 1, Data = loud, Count = 20 });
		output.Service();
		byte* bytes = DeviceBytes(buffer);
		// 8-bit samples are unsigned, so a zero sample is written as 128.
		Assert.Equal(128, bytes[989]);
		// The zero marker shows whether the next service wrote anything at 990.
		bytes[990] = 0;

		// The 20 bytes do not fit until the cursor frees room; then they wrap past the end.
		output.Service();
		Assert.Equal(0, bytes[990]);
		// With the cursor at 15 there are 25 free bytes (990 to 999, then 0 to 14). The 20 loud
		// bytes fill 990 to 999 and 0 to 9, each 0x7F plus 128, which is 255.
		output.HoldCursor(15);
		output.Service();
		Assert.Equal(255, bytes[990]);
		Assert.Equal(255, bytes[999]);
		Assert.Equal(255, bytes[9]);
		output.Dispose();
	}
}
