/*
 * Holds a web submission token string together with a semaphore; disposing releases that
 * semaphore, and a null string means no token was available.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.WebSubmission.Internal;
public class WebSubmissionToken : ManagedResource, IWebSubmissionToken, IDisposable
{
    private readonly SemaphoreSlim mutex;
    public WebSubmissionToken(SemaphoreSlim mutex, string value)
    {
        this.mutex = mutex;
        Value = value;
    }

    public string Value { get; }

    public bool HasValue => Value != null;

    protected override void DisposeManaged()
    {
        mutex.Release();
    }
}
