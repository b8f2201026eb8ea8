using FenriVo.Utility.System;
using System;

namespace FenriVo.SmartClient.Shared.Logic.EmergencyMode
{
    /// <summary>
    /// Strong type version of <see cref="DateTime"/>.
    /// </summary>
    public sealed class EmergencyModeEndDate : StrongValueType<DateTime>
    {
        /// <summary>
        /// Only wraps the value; its Kind is passed through unchanged.
        /// </summary>
        public EmergencyModeEndDate(DateTime value) : base(value) { }
    }
}
