using System;

namespace FenriVo.Analyzers.Annotations
{
    /// <summary>
    /// Represents a snapshot of a system,
    /// or a particular portion of the system,
    /// at the time that an operation timed out
    /// or exceeded its expected time to complete.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RepresentsDiagnosticInformationAttribute
        : Attribute
    {
        /// <summary>
        /// Initializes an instance of the
        /// <see cref="RepresentsDiagnosticInformationAttribute"/> class.
        /// </summary>
        public RepresentsDiagnosticInformationAttribute()
        {

        }
    }
}
