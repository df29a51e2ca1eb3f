/*
 * Provides static logging, timing and assertion helpers around one shared stopwatch. Each Begin
 * call resets and restarts that stopwatch and writes a running start number with the given name.
 * End calls report the time since the previous End and since the Begin, starting a timer first if
 * none exists.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

public class Assertions
{
	private static object syncRoot;

	private static Stopwatch stopwatch;

	private static int timerCount;

	private static double lastElapsed;

	private static StringBuilder buffer;

	static Assertions()
	{
		timerCount = 0;
		lastElapsed = 0.0;
		syncRoot = new object();
		buffer = new StringBuilder();
	}

	public static void LogMessage(string message)
	{
		lock (syncRoot)
		{
			buffer.AppendLine(message);
		}
	}

	public static void FlushLog()
	{
		lock (syncRoot)
		{
			System.Diagnostics.Trace.Write(buffer.ToString());
			buffer.Clear();
		}
	}

	public static void LogLine(string message)
	{
		WriteOutput(message);
	}

	public static void WriteOutput(string message)
	{
		System.Diagnostics.Trace.WriteLine(message);
	}

	public static void Trace(string message)
	{
		LogLine(message);
	}

	public static void BeginTimer()
	{
		BeginNamedTimer("Begin");
	}

	public static void BeginNamedTimer(string name)
	{
		if (stopwatch == null)
		{
			stopwatch = new Stopwatch();
		}
		else
		{
			stopwatch.Stop();
			stopwatch.Reset();
		}
		WriteOutput(timerCount + " (" + name + ")");
		timerCount++;
		stopwatch.Start();
		lastElapsed = 0.0;
	}

	public static void EndTimer()
	{
		EndNamedTimer("");
	}

	/// <summary>
	/// Elapsed milliseconds are ticks divided by Stopwatch.Frequency, times 1000. Ends at 5 ms and
	/// then 12 ms print 5.000 and then 7.000, with totals of 5.000 and 12.000.
	/// </summary>
	public static void EndNamedTimer(string name)
	{
		if (stopwatch == null)
		{
			BeginNamedTimer("");
		}
		double elapsed = (double)stopwatch.ElapsedTicks / Stopwatch.Frequency * 1000.0;
		WriteOutput($" {elapsed - lastElapsed:0.000}ms ({elapsed:0.000}ms)  : " + name);
		lastElapsed = elapsed;
	}

	/// <summary>
	/// Throws ApplicationException when condition is false; NoOpAssert below takes the same
	/// argument and ignores it.
	/// </summary>
	public static void Assert([MarshalAs(UnmanagedType.U1)] bool condition)
	{
		if (!condition)
		{
			throw new ApplicationException("Assert failed!");
		}
	}

	/// <summary>
	/// Writes a line when condition is false and lets the caller go on.
	/// </summary>
	public static void Check([MarshalAs(UnmanagedType.U1)] bool condition)
	{
		if (!condition)
		{
			WriteOutput("Check failed!");
		}
	}

	public static void NoOpAssert([MarshalAs(UnmanagedType.U1)] bool condition)
	{
	}
}
