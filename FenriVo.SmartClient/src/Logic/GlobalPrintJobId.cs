/*
 * Guid-based print job identifier that refuses Guid.Empty at construction; Generate builds one
 * from a new random Guid.
 */
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;
using System;

namespace FenriVo.SmartClient.Logic
{
    public sealed class GlobalPrintJobId : StrongValueType<Guid>
    {
        public GlobalPrintJobId(Guid value)
            : base(value)
        {
            Contract.Requires<ArgumentException>(!value.Equals(Guid.Empty));
        }

        public static GlobalPrintJobId Generate()
        {
            return new GlobalPrintJobId(Guid.NewGuid());
        }
    }

}
