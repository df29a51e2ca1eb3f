/*
 * Tracks byte positions in a circular native sound buffer and runs playback streams on a
 * background thread. AudioStreamBase converts between bytes, frames, samples and nanoseconds using
 * its AudioFormat, and it accumulates how far the play and write cursors moved, including across
 * the buffer's end. SoundOutput's Start adds a new started stream to a locked list and launches
 * one worker that calls ServiceBuffers about every millisecond until stopped, re-raising its
 * errors on the UI dispatcher; SoundOutProvider shares one SoundOutput.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

public struct AudioFormat
{
	public int SamplesPerSecond;
	public int BitsPerSample;
	public int Channels;
}

public interface IPlaybackControl
{
	void SetVolume(int volume);
	void Start();
	void Stop();
}

public partial class AudioStreamBase : IDisposable
{
	protected int bufferSize;
	protected unsafe NativeSoundBuffer* nativeBuffer;
	protected LinkedList<FrameNode> pendingBuffers;
	protected AudioFormat format;
	protected long writePosition;
	protected long totalPlayed;
	protected uint lastPlayPos;
	protected long totalWritten;
	protected long totalWrittenBytes;
	protected uint lastWritePos;
	protected long startTicks;
	protected double volume;
	protected double balance;
	private object context;
	public bool isPlaying;

	protected int ScaleForBits(int byteCount)
	{
		// Turns a byte count into a sample count, e.g. 1024 bytes at 16 bits give 512; depths
		// other than 8, 16 or 32 give 0.
		if (format.BitsPerSample == 8)
			return byteCount;
		if (format.BitsPerSample == 16)
			return byteCount / 2;
		if (format.BitsPerSample == 32)
			return byteCount / 4;
		return 0;
	}

	protected int BytesPerSecond
	{
		// Bits are divided by 8 first, so 16-bit stereo at 44100 Hz gives 2*44100*2 = 176400.
		get { return format.BitsPerSample / 8 * format.SamplesPerSecond * format.Channels; }
	}

	protected uint TrackPlayed(uint playPosition)
	{
		uint delta;
		// A smaller position means the cursor wrapped: with bufferSize 8000, last 7000 and new
		// 500, delta is 8000-7000+500 = 1500; a full lap between calls goes uncounted.
		if (playPosition >= lastPlayPos)
			delta = playPosition - lastPlayPos;
		else
			delta = (uint)bufferSize - lastPlayPos + playPosition;
		totalPlayed += delta;
		lastPlayPos = playPosition;
		return delta;
	}

	protected uint TrackWritten(uint writePos)
	{
		uint delta;
		if (writePos >= lastWritePos)
			delta = writePos - lastWritePos;
		else
			delta = (uint)bufferSize - lastWritePos + writePos;
		totalWrittenBytes += delta;
		lastWritePos = writePos;
		return delta;
	}

	protected int BytesAvailable(uint playPosition)
	{
		int frameBytes = format.BitsPerSample / 8 * format.Channels;
		uint writeOffset = (uint)(writePosition % bufferSize);
		uint readLimit;
		// The limit stays one frame behind the play cursor and wraps to the buffer end when the
		// cursor is within the first frame, so writing never reaches the byte being played.
		if (playPosition < (uint)frameBytes)
			readLimit = (uint)(bufferSize - frameBytes);
		else
			readLimit = playPosition - (uint)frameBytes;

		int available;
		// Example with bufferSize 8000 and 4-byte frames: play 2000 with writePosition 9000 gives
		// offset 1000, limit 1996 and 996 bytes; play 500 gives limit 496 and 8000-1000+496 =
		// 7496.
		if (readLimit >= writeOffset)
			available = (int)(readLimit - writeOffset);
		else
			available = bufferSize - (int)writeOffset + (int)readLimit;
		if (available <= 0)
			available = 0;
		return available;
	}

	protected long AlignToFrames(long nanoseconds)
	{
		long bytes = nanoseconds * (format.BitsPerSample / 8) * format.Channels * format.SamplesPerSecond / TimeConverter.NanosPerSecond;
		// Integer division drops any partial frame, so 1922 bytes with 4-byte frames become 1920;
		// a zero frame size, as with under 8 bits per sample, throws DivideByZeroException here
		// and in BytesToNanoseconds.
		return bytes / FrameSize() * FrameSize();
	}

	protected long BytesToNanoseconds(long byteCount)
	{
		return byteCount * TimeConverter.NanosPerSecond / (format.BitsPerSample / 8 * format.Channels * format.SamplesPerSecond);
	}

	protected uint FrameSize()
	{
		return (uint)(format.BitsPerSample / 8 * format.Channels);
	}

	private void DisposeSelf()
	{
		Dispose();
	}

	public object Context
	{
		get { return context; }
		set { context = value; }
	}

	protected virtual void ReleaseResources(bool disposing)
	{
		// The false branch goes back through Dispose, so both branches end in FreeBuffers.
		if (disposing)
			FreeBuffers();
		else
			DisposeSelf();
	}

	public void Dispose()
	{
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}
}

public abstract class SoundOutBase
{
	public abstract void SetFormat(AudioFormat format);
	public abstract AudioFormat GetFormat();
	public abstract void WriteData(object source, FrameNode frame);
	public abstract void Start(object source);
	public abstract void Stop(object source);

	public unsafe SoundOutBase(NativeSurfaceHandle* owner)
	{
	}
}

public partial class SoundOutput : SoundOutBase, IDisposable
{
	protected LinkedList<AudioStreamBase> activeBuffers;
	protected unsafe NativeSoundDevice* nativeHandle;
	protected Thread workerThread;
	protected bool stopRequested;
	protected AudioFormat format;
	protected unsafe NativeSurfaceHandle* owner;
	protected bool started;

	protected static void PlaybackLoop(object state)
	{
		SoundOutput output = (SoundOutput)state;
		try
		{
			while (!output.stopRequested)
			{
				ServiceBuffers(output);
				// The loop only notices stopRequested between passes.
				Thread.Sleep(1);
			}
		}
		catch (Exception ex)
		{
			// An exception ends the loop and is raised again on the application's dispatcher,
			// wrapped in ApplicationException, so it surfaces on the UI thread.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(new ErrorRelay(ex).ThrowStoredError), null);
		}
	}

	protected unsafe void QueueBuffer(object source)
	{
		AudioStreamBase buffer = null;
		lock (activeBuffers)
		{
			buffer = new AudioStreamBase(nativeHandle, format, source);
			buffer.Start();
			activeBuffers.AddFirst(buffer);
		}
		// Only the first queued stream starts the worker; being a background thread, it does not
		// keep the process alive.
		if (workerThread == null)
		{
			stopRequested = false;
			workerThread = new Thread(new ParameterizedThreadStart(PlaybackLoop));
			workerThread.Priority = ThreadPriority.Highest;
			workerThread.IsBackground = true;
			workerThread.Start(this);
		}
	}

	public unsafe SoundOutput(NativeSurfaceHandle* owner) : base(owner)
	{
		this.owner = owner;
		Initialize();
	}

	private void ReleaseManaged()
	{
		Shutdown();
	}

	private void DisposeSelf()
	{
		Dispose();
	}

	public override unsafe void SetFormat(AudioFormat newFormat)
	{
		Assertions.Assert(nativeHandle != null);
		format = newFormat;
	}

	public override AudioFormat GetFormat()
	{
		return format;
	}

	public override void WriteData(object source, FrameNode frame)
	{
		WriteBuffer(source, frame);
	}

	public override void Start(object source)
	{
		QueueBuffer(source);
	}

	public override void Stop(object source)
	{
		StopBuffer(source);
	}

	protected virtual void ReleaseResources(bool disposing)
	{
		if (disposing)
			ReleaseManaged();
		else
			DisposeSelf();
	}

	public void Dispose()
	{
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}
}

internal sealed class ErrorRelay
{
	private Exception storedError;

	public ErrorRelay(Exception error)
	{
		storedError = error;
	}

	public object ThrowStoredError(object state)
	{
		throw new ApplicationException("Error in DSSoundOut", storedError);
	}
}

public class SoundOutProvider
{
	private static SoundOutBase instance;

	public static unsafe SoundOutBase GetInstance()
	{
		if (instance == null)
			instance = new SoundOutput(VideoEngine.GetHandlePointer());
		return instance;
	}
}
