/*
 * Hole-punch position, only None or Left, serialized under the same names.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Immutable.Cpca
{
    public enum HolePosition
    {
        [EnumMember(Value = "None")]
        None = 0,
        [EnumMember(Value = "Left")]
        Left = 1
    }
}
