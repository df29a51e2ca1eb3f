/*
 * Streams queued audio frames into DirectSound buffers. AudioStreamBase creates a sound buffer of
 * BytesPerSecond bytes and queues FrameNode frames. On each WritePending it reads the play cursor
 * and copies in every whole frame that fits, converting 32-bit samples to the buffer's bit depth.
 * SoundOutput creates the device with a 48000 Hz, 16-bit, 2-channel format and locks its list of
 * active streams for every pass. It routes frames and stops by the source object each stream was
 * made with. On shutdown it joins its worker thread before disposing the streams and the device.
 */
using System;
using System.Collections.Generic;

public partial class AudioStreamBase
{
	public unsafe AudioStreamBase(NativeSoundDevice* device, AudioFormat format, object source)
	{
		this.format = format;
		bufferSize = BytesPerSecond;
		pendingBuffers = new LinkedList<FrameNode>();
		Context = source;
		NativeSoundBuffer* buffer;
		int hr = DirectSound8.CreateSoundBuffer(device, format, bufferSize, &buffer);
		if (hr < 0)
			ErrorThrower.ThrowOnFailure(hr, "CreateSoundBuffer failed");
		nativeBuffer = buffer;
	}

	public unsafe void Start()
	{
		int hr = DirectSound8.Play(nativeBuffer);
		if (hr < 0)
			ErrorThrower.ThrowOnFailure(hr, "Play failed");
		isPlaying = true;
	}

	public unsafe void FreeBuffers()
	{
		if (nativeBuffer != null)
		{
			int hr = DirectSound8.Stop(nativeBuffer);
			if (hr < 0)
				ErrorThrower.ThrowOnFailure(hr, "Stop failed");
			DirectSound8.ReleaseBuffer(nativeBuffer);
			nativeBuffer = null;
		}
		// The queue is cleared even when there is no buffer, so frames queued before FreeBuffers
		// are dropped.
		pendingBuffers.Clear();
		isPlaying = false;
	}

	public void Queue(FrameNode frame)
	{
		pendingBuffers.AddLast(frame);
	}

	public unsafe void WritePending()
	{
		uint playPosition;
		int hr = DirectSound8.GetCurrentPosition(nativeBuffer, &playPosition);
		if (hr < 0)
			ErrorThrower.ThrowOnFailure(hr, "GetCurrentPosition failed");
		TrackPlayed(playPosition);
		while (pendingBuffers.Count > 0)
		{
			FrameNode frame = pendingBuffers.First.Value;
			// A stereo 16-bit frame of 480 samples needs 480 * 2 * 2 = 1920 bytes. A frame that
			// does not fit stays queued, and the frames behind it wait so order is kept.
			int bytes = frame.Count * frame.Channel * (format.BitsPerSample / 8);
			if (bytes > BytesAvailable(playPosition))
				break;
			void* first;
			void* second;
			uint firstBytes;
			uint secondBytes;
			// Locking at the write position modulo the buffer size may return two regions when the
			// write wraps past the end of the buffer.
			hr = DirectSound8.Lock(nativeBuffer, (uint)(writePosition % bufferSize), (uint)bytes, &first, &firstBytes, &second, &secondBytes);
			if (hr < 0)
				ErrorThrower.ThrowOnFailure(hr, "Lock failed");
			// WriteSamples returns the pointer past the samples it used, so the second region
			// continues where the first stopped.
			int* samples = WriteSamples(first, frame.Data, ScaleForBits((int)firstBytes));
			WriteSamples(second, samples, ScaleForBits((int)secondBytes));
			pendingBuffers.RemoveFirst();
			writePosition += bytes;
			// writePosition keeps growing, while TrackWritten gets the position wrapped into the
			// buffer.
			TrackWritten((uint)(writePosition % bufferSize));
		}
	}

	private unsafe int* WriteSamples(void* target, int* samples, int count)
	{
		for (int i = 0; i < count; i++, samples++)
		{
			// Samples carry their value in the high bits. 8-bit output takes the top byte and adds
			// 128, so 0 becomes 128, and 16-bit output takes the top two bytes, so 0x12340000
			// becomes 0x1234.
			if (format.BitsPerSample == 8)
				((byte*)target)[i] = (byte)((*samples >> 24) + 128);
			else if (format.BitsPerSample == 16)
				((short*)target)[i] = (short)(*samples >> 16);
			else
				((int*)target)[i] = *samples;
		}
		return samples;
	}
}

public partial class SoundOutput
{
	private unsafe void Initialize()
	{
		activeBuffers = new LinkedList<AudioStreamBase>();
		NativeSoundDevice* device;
		int hr = DirectSound8.CreateDevice(owner, &device);
		if (hr < 0)
			ErrorThrower.ThrowOnFailure(hr, "DirectSoundCreate8 failed");
		nativeHandle = device;
		format.SamplesPerSecond = 48000;
		format.BitsPerSample = 16;
		format.Channels = 2;
	}

	private unsafe void Shutdown()
	{
		if (workerThread != null)
		{
			// Joining waits for the worker thread to end before the streams are disposed.
			stopRequested = true;
			workerThread.Join();
			workerThread = null;
		}
		lock (activeBuffers)
		{
			foreach (AudioStreamBase buffer in activeBuffers)
				buffer.Dispose();
			activeBuffers.Clear();
		}
		if (nativeHandle != null)
		{
			DirectSound8.ReleaseDevice(nativeHandle);
			nativeHandle = null;
		}
	}

	protected static void ServiceBuffers(SoundOutput output)
	{
		lock (output.activeBuffers)
		{
			foreach (AudioStreamBase buffer in output.activeBuffers)
				buffer.WritePending();
		}
	}

	private void WriteBuffer(object source, FrameNode frame)
	{
		lock (activeBuffers)
		{
			foreach (AudioStreamBase buffer in activeBuffers)
			{
				// Frames go to every stream whose Context is the same object reference as source.
				if (buffer.Context == source)
					buffer.Queue(frame);
			}
		}
	}

	private void StopBuffer(object source)
	{
		lock (activeBuffers)
		{
			foreach (AudioStreamBase buffer in activeBuffers)
			{
				if (buffer.Context == source)
				{
					// Only the first matching stream is removed, and the break leaves the loop
					// before the enumerator advances over the changed list.
					activeBuffers.Remove(buffer);
					buffer.Dispose();
					break;
				}
			}
		}
	}
}
