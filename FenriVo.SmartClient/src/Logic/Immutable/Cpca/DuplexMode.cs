/*
 * Duplex choice whose EnumMember strings, used in data-contract serialization, equal the member
 * names.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Immutable.Cpca
{
    public enum DuplexMode
    {
        [EnumMember(Value = "None")]
        None = 0,
        [EnumMember(Value = "LongEdge")]
        LongEdge = 1,
        [EnumMember(Value = "ShortEdge")]
        ShortEdge = 2
    }
}
