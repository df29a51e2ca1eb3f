/*
 * Stand-in for the Windows multimedia timer (timeBeginPeriod and timeGetTime), which does not
 * exist here: the clock is the milliseconds since the system started, from Environment.TickCount.
 */
using System;

internal static partial class NativeMethods
{
	private static uint timerResolution;

	public static void SetTimerResolution(uint milliseconds)
	{
		timerResolution = milliseconds;
	}

	public static uint GetTimeMilliseconds()
	{
		return (uint)Environment.TickCount;
	}
}
