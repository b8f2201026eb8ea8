using System;
using System.ComponentModel;
using System.Threading.Tasks;

using FenriVo.Utility.System;


namespace FenriVo.ViewModel.ComponentModel;

/// <summary>
/// Type-unsafe static container and helpers for <see cref="AsyncValue{T}"/>.
/// </summary>
public static class AsyncValue
{
    /// <summary>
    /// Creates a <see cref="AsyncValue{T}"/> instance.
    /// The type of the result must be specified explicitly, which is inconvenient.
    /// </summary>
    /// <typeparam name="T">Specifies the type of the result.</typeparam>
    /// <param name="task">Specifies the underlying task.</param>
    public static AsyncValue<T> Create<T>(Task<T> task)
    {
        // Type inference on this generic method lets callers omit T, which the constructor cannot
        // do.
        task.ThrowIfNull(nameof(task));
        return new AsyncValue<T>(task);
    }
}

/// <summary>
/// Encapsulates a <see cref="System.Threading.Tasks.Task{T}"/>, providing asynchronous value that can also be bound to.
/// </summary>
public sealed class AsyncValue<T> : INotifyPropertyChanged
{
    /// <summary>
    /// Creates a new <see cref="AsyncValue{T}"/> instance.
    /// The factory method <see cref="AsyncValue.Create"/> provides an alternative API.
    /// </summary>
    /// <param name="task">Specifies the underlying task.</param>
    public AsyncValue(Task<T> task)
    {
        task.ThrowIfNull(nameof(task));
        Task = task;
        // Starts watching the task and returns at the first incomplete await. If the task is
        // already complete, the notifications fire here, before any handler can subscribe, so
        // bindings read the final state directly.
        NotifyAfterCompletion();
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The underlying task.
    /// </summary>
    public Task<T> Task { get; }

    /// <summary>
    /// Only when an operation has successfully completed may be value be retrieved.
    /// Otherwise, the default value is returned.
    /// </summary>
    public T Value
    {
        get
        {
            // Task.Result would block on an unfinished task and throw on a faulted or canceled
            // one, so those cases yield default instead.
            if (!IsSuccessfullyCompleted)
                return default;

            return Task.Result;
        }
    }

    /// <summary>
    /// The status of the task.
    /// It is undefined, when the underlying task is allowed to be <see langword="null"/>.
    /// </summary>
    public TaskStatus Status => Task.Status;

    /// <summary>
    /// If <see langword="true"/>, the task has been completed.
    /// It is undefined, when the underlying task is allowed to be <see langword="null"/>.
    /// </summary>
    public bool IsCompleted => Task.IsCompleted;

    /// <summary>
    /// If <see langword="true"/>, the task has been completed successfully.
    /// Only then a <see cref="Value"/> is returned other than the default value.
    /// </summary>
    public bool IsSuccessfullyCompleted => Status == TaskStatus.RanToCompletion;

    /// <summary>
    /// If <see langword="true"/>, the task has been canceled.
    /// Use <see cref="Status"/> and/or <see cref="IsSuccessfullyCompleted"/> instead, if not allowed to be <see langword="null"/>.
    /// </summary>
    public bool IsCanceled => Task.IsCanceled;

    /// <summary>
    /// If <see langword="true"/>, an exception occured during the task.
    /// Use <see cref="ErrorMessage"/> instead, if not allowed to be <see langword="null"/>.
    /// </summary>
    public bool IsFaulted => Task.IsFaulted;

    /// <summary>
    /// The exception being thrown during the task.
    /// It is undefined, when the underlying task is allowed to be <see langword="null"/>
    /// or <see cref="IsFaulted"/> is <see langword="false"/>.
    /// </summary>
    public AggregateException Exception => Task.Exception;

    /// <summary>
    /// The inner exception.
    /// </summary>
    public Exception InnerException => Exception?.InnerException;

    /// <summary>
    /// The message of the inner exception, if any.
    /// </summary>
    public string ErrorMessage => InnerException?.Message;

    /// <summary>
    /// The await resumes on the captured synchronization context, so with a UI context the events
    /// are raised on the UI thread. Any exception escaping an async void method goes to that
    /// context, hence the catch-all below.
    /// </summary>
    private async void NotifyAfterCompletion()
    {
        // don't use _ = task, but await task to provide correct exception handling

        try
        {
            // A fault or cancellation is exposed through the properties, not rethrown.
            await Task;
        }
        catch
        {
        }

        // Status and IsCompleted change in every outcome; the branches then raise only the
        // properties of the outcome reached.
        NotifyPropertyChanged(nameof(Status));
        NotifyPropertyChanged(nameof(IsCompleted));

        if (IsCanceled)
        {
            NotifyPropertyChanged(nameof(IsCanceled));
        }
        else if (IsFaulted)
        {
            NotifyPropertyChanged(nameof(IsFaulted));
            NotifyPropertyChanged(nameof(Exception));
            NotifyPropertyChanged(nameof(InnerException));
            NotifyPropertyChanged(nameof(ErrorMessage));
        }
        else
        {
            // After the await the task is complete, so neither canceled nor faulted means
            // RanToCompletion, and Value now returns Task.Result.
            NotifyPropertyChanged(nameof(IsSuccessfullyCompleted));
            NotifyPropertyChanged(nameof(Value));
        }
    }

    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
