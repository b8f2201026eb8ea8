namespace FenriVo.Utility.System;

/// <summary>
/// Base of every disposable of the project: a subclass releases its managed objects in
/// DisposeManaged and its native ones in DisposeNative. A second Dispose does nothing.
/// </summary>
public abstract class Resource : IDisposable
{
    private int disposed;

    protected bool IsDisposed => Volatile.Read(ref this.disposed) != 0;

    public void Dispose()
    {
        if (!this.TryMarkDisposed())
            return;

        this.DisposeManaged();
        this.DisposeNative();
        GC.SuppressFinalize(this);
    }

    protected virtual void DisposeManaged()
    {
    }

    protected virtual void DisposeNative()
    {
    }

    private protected bool TryMarkDisposed() => Interlocked.Exchange(ref this.disposed, 1) == 0;
}

/// <summary>
/// A resource that holds managed objects only.
/// </summary>
public abstract class ManagedResource : Resource
{
}

/// <summary>
/// A resource that holds native objects: the finalizer releases them when Dispose was not called.
/// </summary>
public abstract class NativeResource : Resource
{
    ~NativeResource()
    {
        if (this.TryMarkDisposed())
            this.DisposeNative();
    }
}
