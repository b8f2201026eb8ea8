/*
 * Three-way setting serialized in lowercase ("off", "on", "default"), unlike the PascalCase
 * strings of the other serialized enums.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum EcoStapleFinishingOption
    {
        [EnumMember(Value = "off")]
        Off = 0,
        [EnumMember(Value = "on")]
        On = 1,
        [EnumMember(Value = "default")]
        Default = 2
    }
}
