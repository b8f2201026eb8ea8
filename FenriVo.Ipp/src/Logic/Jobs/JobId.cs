/*
 * Job identifier as a distinct type over an int, handed to StrongEquatableType.
 */
using FenriVo.Ipp.Codec;

namespace FenriVo.Ipp.Logic.Jobs
{
    public sealed class JobId : StrongEquatableType<int>
    {
        public JobId(int value)
            : base(value)
        {
        }
    }
}
