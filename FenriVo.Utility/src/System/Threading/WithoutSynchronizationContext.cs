/*
 * Runs code with SynchronizationContext.Current cleared on the calling thread and restores the
 * previous context when the instance is disposed. The constructor is private, so instances exist
 * only inside the static helpers' using scopes. AwaitSynchronously blocks on the task while no
 * context is set, so continuations inside it do not post back to the blocked thread.
 */
namespace FenriVo.Utility.System.Threading;

public sealed class WithoutSynchronizationContext : ManagedResource
{
    private readonly SynchronizationContext? context;

    private WithoutSynchronizationContext()
    {
        // The current context must be captured before it is cleared; DisposeManaged puts this
        // captured value back.
        this.context = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(null);
    }

    public static void Invoke(Action action)
    {
        action.ThrowIfNull();

        using var synchronizationContext = new WithoutSynchronizationContext();

        action();
    }

    public static TResult Invoke<TResult>(Func<TResult> action)
    {
        action.ThrowIfNull();

        using var synchronizationContext = new WithoutSynchronizationContext();

        return action();
    }

    public static void AwaitSynchronously(PerformActionAsync action)
    {
        action.ThrowIfNull();

        // The task is created inside the scope, so its awaits capture no context.
        using (new WithoutSynchronizationContext())
            action().GetAwaiter().GetResult();
    }

    public static TResult AwaitSynchronously<TResult>(PerformActionAsync<TResult> action)
    {
        action.ThrowIfNull();

        using (new WithoutSynchronizationContext())
            return action().GetAwaiter().GetResult();
    }

    public delegate Task PerformActionAsync();

    public delegate Task<TResult> PerformActionAsync<TResult>();

    protected override void DisposeManaged() => SynchronizationContext.SetSynchronizationContext(this.context);
}
