using System;

namespace FenriVo.Analyzers.Annotations
{
    /// <summary>
    /// Represents one of a possible set of interfaces which function
    /// as a facade for external dependencies in a system.
    /// Such a facade is useful in analysis, because it is generally
    /// easier to analyze interfaces than it is to analyze actual
    /// implementations of external dependencies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExternalDependenciesFacadeAttribute
        : Attribute
    {
        /// <summary>
        /// Initializes an instance of the
        /// <see cref="ExternalDependenciesFacadeAttribute"/> class.
        /// </summary>
        public ExternalDependenciesFacadeAttribute()
        {

        }
    }
}
