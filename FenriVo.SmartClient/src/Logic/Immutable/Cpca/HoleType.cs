/*
 * Hole pattern kinds; Dual is 0, so it is the default value, and serialized strings match member
 * names.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Immutable.Cpca
{
    public enum HoleType
    {
        [EnumMember(Value = "Dual")]
        Dual = 0,
        [EnumMember(Value = "Triple")]
        Triple = 1,
        [EnumMember(Value = "QuadFrench")]
        QuadFrench = 2,
        [EnumMember(Value = "QuadSwedish")]
        QuadSwedish = 3
    }
}
