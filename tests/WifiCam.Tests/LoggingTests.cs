/*
 * Routes Trace output into a StringBuilder for each test. Because xUnit builds a new instance per
 * test, the listener is added in the constructor and removed in Dispose, so each test sees only
 * its own output. The tests cover named timer lines, deferred log messages, Check versus Assert,
 * HRESULT-to-exception mapping, clock conversions and native string copies.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public sealed class LoggingTests : IDisposable
{
	private sealed class Capture : TraceListener
	{
		public readonly StringBuilder Text = new StringBuilder();
		public override void Write(string message) { Text.Append(message); }
		/// <summary>
		/// WriteLine ends with '\n', so the timer test can split the captured text on that
		/// character.
		/// </summary>
		public override void WriteLine(string message) { Text.Append(message).Append('\n'); }
	}

	private readonly Capture capture = new Capture();

	public LoggingTests()
	{
		Trace.Listeners.Add(capture);
	}

	public void Dispose()
	{
		Trace.Listeners.Remove(capture);
	}

	[Fact]
	public void TimerLinesReachTheTraceListener()
	{
		Assertions.BeginNamedTimer("decode");
		Thread.Sleep(5);
		Assertions.EndNamedTimer("first");
		Assertions.EndNamedTimer("second");
		string[] lines = capture.Text.ToString().Split('\n');
		// Each EndNamedTimer line carries two times with three decimals. The first is the time
		// since the previous mark; the second is the total since BeginNamedTimer.
		Assert.Matches(@"^\d+ \(decode\)$", lines[0]);
		Match first = Regex.Match(lines[1], @"^ (\d+\.\d{3})ms \((\d+\.\d{3})ms\)  : first$");
		Match second = Regex.Match(lines[2], @"^ (\d+\.\d{3})ms \((\d+\.\d{3})ms\)  : second$");
		Assert.True(first.Success && second.Success, capture.Text.ToString());
		// The 5 ms sleep sets a lower bound on the first total.
		Assert.True(double.Parse(first.Groups[2].Value) >= 5.0);
		// The second total should equal the first total plus the second lap, within rounding of
		// the three-decimal output.
		Assert.InRange(double.Parse(first.Groups[2].Value) + double.Parse(second.Groups[1].Value) - double.Parse(second.Groups[2].Value), -0.0015, 0.0015);
	}

	[Fact]
	public void LogMessageLinesAppearOnlyAtFlush()
	{
		// Messages are held until FlushLog, and a second flush writes nothing more.
		Assertions.LogMessage("held back");
		Assert.Equal("", capture.Text.ToString());
		Assertions.FlushLog();
		Assertions.FlushLog();
		Assert.Equal("held back" + Environment.NewLine, capture.Text.ToString());
	}

	[Fact]
	public void CheckWritesAndGoesOnWhereAssertThrows()
	{
		Assertions.Check(true);
		Assertions.Check(false);
		// Check writes a line and returns, while Assert throws.
		Assert.Equal("Check failed!\n", capture.Text.ToString());
		Assert.Throws<ApplicationException>(() => Assertions.Assert(false));
	}

	[Fact]
	public void ThrowOnFailureTypesTheFailureByHresult()
	{
		// 0x8007000E maps to OutOfMemoryException, 0x8876017C to VideoMemoryException, and any
		// other code to AppFailureException. The message is the text, a newline, then the code as
		// eight uppercase hex digits.
		Exception memory = Assert.Throws<OutOfMemoryException>(() => ErrorThrower.ThrowOnFailure(unchecked((int)0x8007000E), "alloc"));
		Exception video = Assert.Throws<VideoMemoryException>(() => ErrorThrower.ThrowOnFailure(unchecked((int)0x8876017C), "surface"));
		Exception other = Assert.Throws<AppFailureException>(() => ErrorThrower.ThrowOnFailure(unchecked((int)0x80004005), "device"));
		Assert.Equal("alloc\nHRESULT = 0x8007000E", memory.Message);
		Assert.Equal("surface\nHRESULT = 0x8876017C", video.Message);
		Assert.Equal("device\nHRESULT = 0x80004005", other.Message);
	}

	[Fact]
	public void ClockAndConversions()
	{
		long before = TimeConverter.Nanoseconds;
		Thread.Sleep(30);
		long elapsed = TimeConverter.Nanoseconds - before;
		Assert.InRange(elapsed, 20 * TimeConverter.NanosPerMillisecond, 5 * TimeConverter.NanosPerSecond);
		// Ticks are 100 ns, so 1599 ns truncates to 15 ticks, which is 1500 ns.
		Assert.Equal(1500L, TimeConverter.TicksToNanos(TimeConverter.NanosToTicks(1599)));
		Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks, TimeConverter.UnixSecondsToTicks(1577836800));
		// UnixSeconds is read first, so it may trail UtcNow by up to 2 seconds but never lead it.
		Assert.InRange(TimeConverter.UnixSeconds - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 0);
	}

	[Fact]
	public unsafe void NativeStringsHoldTheirOwnCopy()
	{
		NativeAnsiString ansi = default(NativeAnsiString);
		NativeUnicodeString unicode = default(NativeUnicodeString);
		// The second set replaces the first copy, so Length is 3 for "cam". The Clear calls free
		// the text and null it.
		ErrorThrower.SetNativeAnsiString(&ansi, "first camera");
		ErrorThrower.SetNativeAnsiString(&ansi, "cam");
		ErrorThrower.SetNativeUnicodeString(&unicode, "カメラ");
		Assert.Equal("cam", new string(ansi.Text));
		Assert.Equal(3, ansi.Length);
		Assert.Equal("カメラ", new string(unicode.Text));
		NativeMethods.ClearAnsiString(&ansi);
		NativeMethods.ClearUnicodeString(&unicode);
		Assert.True(ansi.Text == null && unicode.Text == null);
	}
}
