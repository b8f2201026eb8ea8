/*
 * Supplies the real clock: current UTC time and the machine's local time zone.
 */
namespace FenriVo.SmartClient.Shared.Infrastructure.Time.Internal;



internal sealed class CurrentTimeProvider : ITimeProvider {
    /// <inheritdoc/>
    public DateTime Now {
        get => DateTime.UtcNow;
    }

    /// <inheritdoc/>
    public TimeZone CurrentTimeZone {
        get => TimeZone.CurrentTimeZone;
    }
}
