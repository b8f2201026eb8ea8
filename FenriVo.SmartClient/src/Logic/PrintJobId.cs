/*
 * Wraps a uint as its own print job identifier type through StrongValueType.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Logic
{

    public sealed class PrintJobId : StrongValueType<uint>
    {
        public PrintJobId(uint value)
            : base(value)
        {
        }
    }

}
