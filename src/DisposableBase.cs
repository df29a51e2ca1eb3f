using System;

/// <summary>
/// Base of the classes that own a native part: Release frees it and Acquire makes it again, as
/// after a lost device.
/// </summary>
public abstract class DisposableBase : IDisposable
{
	public abstract void Release();

	public abstract void Acquire();

	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
