/*
 * Wraps a Guid as its own device identifier type through StrongValueType.
 */
using FenriVo.Utility.System;
using System;

namespace FenriVo.SmartClient.Logic
{
    public sealed class DeviceId : StrongValueType<Guid>
    {
        public DeviceId(Guid value) : base(value)
        {
        }
    }

}
