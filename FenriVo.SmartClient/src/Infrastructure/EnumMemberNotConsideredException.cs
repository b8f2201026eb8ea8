using System;

namespace FenriVo.SmartClient.Infrastructure
{
    /// <summary>
    /// Exception that is to be thrown if an enum member isn't considered at a specific place in the code,
    /// because of an <c>default</c> or <c>else</c> case.
    /// </summary>
    public class EnumMemberNotConsideredException : NotImplementedException
    {
        /// <summary>
        /// The message is built from the member's string form and the enum's full name, so enumType
        /// must not be null.
        /// </summary>
        public EnumMemberNotConsideredException(Type enumType, object enumMember) : base($"member {enumMember} of enum {enumType.FullName} not considered")
        {
        }
    }
}
