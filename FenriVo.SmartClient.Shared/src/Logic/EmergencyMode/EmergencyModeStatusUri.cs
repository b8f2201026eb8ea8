using FenriVo.Utility.System;
using System;

namespace FenriVo.SmartClient.Shared.Logic.EmergencyMode
{
    /// <summary>
    /// Defines a strong type for <see cref="Uri"/> which is absolute.
    /// </summary>
    public sealed class EmergencyModeStatusUri : StrongAbsoluteUri<EmergencyModeStatusUri>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmergencyModeStatusUri"/> class.
        /// </summary>
        /// <param name="value">The <see cref="Uri"/> to store in this instance.</param>
        public EmergencyModeStatusUri(Uri value) : base(value)
        {
        }
    }
}
