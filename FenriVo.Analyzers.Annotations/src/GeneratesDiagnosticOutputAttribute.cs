using System;

namespace FenriVo.Analyzers.Annotations
{
    /// <summary>
    /// Indicates the method responsible for generating
    /// diagnostic output for the system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class GeneratesDiagnosticOutputAttribute
        : Attribute
    {
        /// <summary>
        /// Initializes an instance of the
        /// <see cref="GeneratesDiagnosticOutputAttribute"/> class.
        /// </summary>
        public GeneratesDiagnosticOutputAttribute()
        {

        }
    }
}
