/*
 * Checks that LockScope and ScopedLock hold their object's monitor. Another thread cannot take it
 * while it is held, but can after Dispose or Unlock. Timed entry fails or throws while a second
 * thread holds the lock.
 */
using System;
using System.Threading;
using Xunit;

public class LockTests
{
	/// <summary>
	/// The probe runs on a fresh thread because Monitor is reentrant: the owning thread would
	/// always succeed.
	/// </summary>
	private static bool TakenElsewhere(object target)
	{
		bool taken = false;
		Thread other = new Thread(() =>
		{
			taken = Monitor.TryEnter(target, 50);
			if (taken)
			{
				Monitor.Exit(target);
			}
		});
		other.Start();
		other.Join();
		return taken;
	}

	[Fact]
	public void ScopesHoldTheirObjectUntilDisposedAndTimeOutWhenHeldElsewhere()
	{
		object camera = new object();
		LockScope scope = new LockScope(camera);
		Assert.False(TakenElsewhere(camera));
		scope.Dispose();
		Assert.True(TakenElsewhere(camera));
		Assert.Equal("arg must not be null.", Assert.Throws<InvalidOperationException>(() => new LockScope(null)).Message);

		ScopedLock scoped = new ScopedLock(typeof(LockTests));
		scoped.Unlock();
		// The two events keep the holder thread inside its lock for exactly as long as the timed
		// attempts run.
		using (ManualResetEventSlim held = new ManualResetEventSlim(), release = new ManualResetEventSlim())
		{
			Thread holder = new Thread(() =>
			{
				using (new ScopedLock(typeof(LockTests)))
				{
					held.Set();
					release.Wait();
				}
			});
			holder.Start();
			held.Wait();
			Assert.False(scoped.TryEnterWithTimeout(50));
			Assert.Equal("lock timeout", Assert.Throws<ApplicationException>(() => scoped.EnterWithTimeout(50)).Message);
			release.Set();
			holder.Join();
		}
		Assert.True(scoped.TryEnterWithTimeout(50));
		scoped.Dispose();
		Assert.True(TakenElsewhere(typeof(LockTests)));
	}
}
