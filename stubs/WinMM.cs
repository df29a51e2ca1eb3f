/*
 * Stand-in for the Windows multimedia timer (timeBeginPeriod and timeGetTime), which does not
 * exist here: the clock is the milliseconds since the system started, from Environment.TickCount.
 */
using System;

internal static partial class NativeMethods
{
	// The clock below already counts whole milliseconds, so there is no resolution to set.
	public static void SetTimerResolution(uint milliseconds)
	{
	}

	public static uint GetTimeMilliseconds()
	{
		return (uint)Environment.TickCount;
	}
}
