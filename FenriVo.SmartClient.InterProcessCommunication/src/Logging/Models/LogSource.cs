/*
 * Names who logs a line; the constructor checks the name against a 5 to 25 character range.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.InterProcessCommunication.Logging.Models;

public class LogSource : StrongEquatableReferenceType<string>
{
    public LogSource(string value) : base(value)
    {
        value.ThrowIfNullOrLengthOutOfRange(5u, 25u, nameof(value));
    }
}
