/*
 * Exercises the sample ring buffer behind NativeDevice through its native session. It covers
 * pushes at each sample width, pops, overflow that drops the oldest samples, order across the
 * buffer end, timestamps, and several devices alive at once. Counters returns front, back, stored
 * count and total pushed, in that order.
 */
using System;
using Xunit;

public unsafe class RingBufferTests
{
	private static NativeSession* SessionOf(NativeDevice device)
	{
		return (NativeSession*)NativeFields.Read(device, "session");
	}

	private static int[] Counters(NativeDevice device)
	{
		return new[] { device.ReadFront(), device.ReadBack(), device.ReadStoredCount(), device.ReadTotal() };
	}

	private static int[] Pop(NativeSession* session, int count)
	{
		int[] samples = new int[count];
		fixed (int* destination = samples)
		{
			Module1.PopSamples(session, destination, count);
		}
		return samples;
	}

	[Fact]
	public void NativeDeviceCountsPushesAndTimestamps()
	{
		NativeDevice device = new NativeDevice(1000, 48000);
		NativeSession* session = SessionOf(device);
		device.PushSamples(480, 1000000);
		Assert.Equal(new[] { 0, 480, 480, 480 }, Counters(device));
		// 480 samples at 48000 Hz last 0.01 s, which is 100000 units of 100 ns. The back timestamp
		// is therefore 1000000 + 100000, while the front keeps the push time.
		Assert.Equal(1100000L, Module1.GetTimestamp(session));
		Assert.Equal(1000000L, Module1.GetFrontTimestamp(session));
		// PushSamples stores zeros. Popping all 480 moves front to back and empties the store, but
		// the total keeps counting.
		Assert.Equal(new int[480], Pop(session, 480));
		Assert.Equal(new[] { 480, 480, 0, 480 }, Counters(device));
		device.Flush();
		Assert.Equal(new[] { 0, 0, 0, 0 }, Counters(device));
		device.Dispose();
		Assert.True(SessionOf(device) == null);
	}

	[Fact]
	public void SeveralDevicesAliveAtOnceEachKeepTheirOwnSamples()
	{
		NativeDevice[] devices = new NativeDevice[10];
		for (int i = 0; i < devices.Length; i++)
		{
			devices[i] = new NativeDevice(48000, 48000);
			int first = i + 1;
			// Each device gets a distinct first sample, i + 1, before 479 zeros, so popping one
			// sample shows that no storage is shared.
			Module1.PushIntSamples(SessionOf(devices[i]), &first, 1, 4, 0);
			devices[i].PushSamples(479, 0);
		}
		for (int i = 0; i < devices.Length; i++)
		{
			Assert.Equal(new[] { 0, 480, 480, 480 }, Counters(devices[i]));
			Assert.Equal(new[] { i + 1 }, Pop(SessionOf(devices[i]), 1));
			devices[i].Dispose();
		}
	}

	[Fact]
	public void PushBeyondFreeRoomDropsTheOldest()
	{
		using (NativeDevice device = new NativeDevice(1000, 48000))
		{
			device.PushSamples(900, 0);
			device.PushSamples(250, 0);
			// 900 + 250 overflows the 1000-sample buffer by 150, so the 150 oldest are dropped,
			// and front and back both sit at 150.
			Assert.Equal(new[] { 150, 150, 1000, 1150 }, Counters(device));
			device.PushSamples(2500, 0);
			// A push larger than the buffer counts only its capacity: 2500 adds 1000 to the total,
			// and back goes round once to 150 again.
			Assert.Equal(new[] { 150, 150, 1000, 2150 }, Counters(device));
		}
	}

	[Fact]
	public void SamplesComeBackInOrderAcrossTheBufferEnd()
	{
		using (NativeDevice device = new NativeDevice(4, 48000))
		{
			NativeSession* session = SessionOf(device);
			int[] samples = { 1, 2, 3, 4, 5, 6 };
			fixed (int* input = samples)
			{
				Module1.PushIntSamples(session, input, 3, 4, 0);
				Assert.Equal(new[] { 1, 2 }, Pop(session, 2));
				Module1.PushIntSamples(session, input + 3, 3, 4, 0);
			}
			// Three pushed, two popped, then three more: back is (3+3) mod 4 = 2 and four are
			// stored. The pop then reads 3, 4, 5, 6 across the end.
			Assert.Equal(new[] { 2, 2, 4, 6 }, Counters(device));
			Assert.Equal(new[] { 3, 4, 5, 6 }, Pop(session, 4));
		}
	}

	[Fact]
	public void EachSampleWidthFillsTheHighBitsOfItsSlot()
	{
		using (NativeDevice device = new NativeDevice(16, 48000))
		{
			NativeSession* session = SessionOf(device);
			byte[] bytes = { 0x80, 0xFF, 0x00, 0x56, 0x34, 0x12 };
			short[] shorts = { 0x1234, 0x3412 };
			int[] ints = { 0x12345678, 0x78563412 };
			fixed (byte* b = bytes)
			fixed (short* s = shorts)
			fixed (int* i = ints)
			{
				Module1.PushByteSamples(session, b, 3, 1, 0);
				Module1.PushByteSamples(session, b + 3, 1, 3, 0);
				Module1.PushShortSamples(session, s, 1, 2, 0);
				Module1.PushIntSamples(session, i, 1, 4, 0);
				session->BigEndian = 1;
				Module1.PushShortSamples(session, s + 1, 1, 2, 0);
				Module1.PushIntSamples(session, i + 1, 1, 4, 0);
			}
			// Each sample is left-aligned in a 32-bit slot. 8-bit samples are unsigned, so 0x80,
			// 0xFF and 0x00 give 0, 0x7F000000 and int.MinValue. The 3-byte little-endian 56 34 12
			// gives 0x12345600. With BigEndian set, the bytes of 0x3412 and 0x78563412 are read in
			// reverse, giving the same values as the first pair.
			Assert.Equal(new[] { 0, 0x7F000000, int.MinValue, 0x12345600, 0x12340000, 0x12345678, 0x12340000, 0x12345678 }, Pop(session, 8));
		}
	}

	[Fact]
	public void PopBeyondTheStoredCountThrows()
	{
		using (NativeDevice device = new NativeDevice(8, 48000))
		{
			device.PushSamples(2, 0);
			// A pop of more than is stored throws and leaves the stored count unchanged.
			Assert.Throws<ApplicationException>(() => Pop(SessionOf(device), 3));
			Assert.Equal(2, device.ReadStoredCount());
		}
	}
}
