namespace FenriVo.SmartClient.Shared.Infrastructure;


/// <summary>
/// Extensions for the <see cref="Exception"/> class.
/// </summary>
public static class ExceptionExtensions {
    /// <summary>
    /// Indicates wheter the process was interrupted due to an exception of a specific type.
    /// </summary>
    /// <remarks>Also dives into inner exceptions.</remarks>
    /// <typeparam name="TException">The type of interruption to look for.</typeparam>
    public static bool IsOrContainsExceptionOfType<TException>(this Exception exception) where TException : Exception {
        // Searches the exception and its inner exceptions for the given type, following every
        // branch of an AggregateException.
        if (exception is TException classifiedException) {
            return true;
        }
        else if (exception.InnerException is null) {
            return false;
        }
        else if (exception is AggregateException aggregatedException) {
            return aggregatedException.InnerExceptions.Any(innerException => innerException.IsOrContainsExceptionOfType<TException>());
        }
        else {
            return exception.InnerException.IsOrContainsExceptionOfType<TException>();
        }
    }
}
