/*
 * Time-unit constants in nanoseconds, plus conversions between nanoseconds, 100-nanosecond
 * DateTime ticks and Unix seconds. The static constructor asks native code for a timer resolution
 * of 1 before any member is used.
 */
using System;
using System.Runtime.ConstrainedExecution;

public class TimeConverter {
	public const long NanosPerMinute = 60000000000L;

	public const long NanosPerSecond = 1000000000L;

	public const long NanosPerMillisecond = 1000000L;

	public const long NanosPerMicrosecond = 1000L;

	public const long NanosPerNanosecond = 1L;

	public const long NanosPerDay = 86400000000000L;

	public const long NanosPerHour = 3600000000000L;

	static object syncRoot = new object();
	static TimeConverter() {
		NativeMethods.SetTimerResolution(1u);
	}
	/// <summary>
	/// Scales a millisecond clock to nanoseconds, so its resolution is 1 ms: 1234 ms gives
	/// 1234000000.
	/// </summary>
	public static long Nanoseconds {
		get {
			long result = 0;
			using (LockScope scope = new LockScope(TimeConverter.syncRoot))
			{
				result = NativeMethods.GetTimeMilliseconds() * TimeConverter.NanosPerMillisecond;
			}
			return result;
		}
	}
	/// <summary>
	/// Integer division truncates: 250 ns gives 2 ticks, and TicksToNanos turns that back into 200.
	/// </summary>
	public static long NanosToTicks(long nanos) {
		return nanos / 100L;
	}
	public static long TicksToNanos(long ticks) {
		return ticks * 100L;
	}
	/// <summary>
	/// 621355968000000000 is the DateTime tick count of 1970-01-01. The difference is divided down
	/// to whole seconds, dropping any fraction.
	/// </summary>
	public static long UnixSeconds {
		get {
			DateTime now = DateTime.Now.ToUniversalTime();
			return (now.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond;
		}
	}
	public static long UnixSecondsToTicks(long seconds) {
		return seconds * TimeSpan.TicksPerSecond + 621355968000000000L;
	}
}
