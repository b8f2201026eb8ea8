/*
 * Abstracts the current time and time zone so code can read them through an injectable provider.
 */
using System;

namespace FenriVo.SmartClient.Shared.Infrastructure.Time;

public interface ITimeProvider
{
    DateTime Now { get; }

    TimeZone CurrentTimeZone { get; }
}
