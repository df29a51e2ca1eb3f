/*
 * Holds a monitor lock on a given object from construction until Dispose, so a using block
 * brackets a critical section around that object.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

public class LockScope : IDisposable
{
    private object lockTarget;

    public LockScope(object target)
    {
        // The null check runs before Monitor.Enter, so a null target throws before any lock is
        // taken.
        if (target == null)
        {
            throw new InvalidOperationException("arg must not be null.");
        }
        this.lockTarget = target;
        Monitor.Enter(this.lockTarget);
    }

    private void Release()
    {
        Monitor.Exit(this.lockTarget);
        this.lockTarget = null;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // Dispose must run on the thread that built the scope, because Monitor.Exit requires
            // the thread that owns the lock.
            this.Release();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
