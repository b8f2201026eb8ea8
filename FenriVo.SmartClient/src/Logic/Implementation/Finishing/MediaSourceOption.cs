/*
 * Paper source selection: Auto at 0 is the default value, Tray1 to Tray5 carry their own numbers,
 * and MultiPurposeTray is 6; serialized names equal member names.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum MediaSourceOption
    {
        [EnumMember(Value = "Auto")]
        Auto = 0,
        [EnumMember(Value = "Tray1")]
        Tray1 = 1,
        [EnumMember(Value = "Tray2")]
        Tray2 = 2,
        [EnumMember(Value = "Tray3")]
        Tray3 = 3,
        [EnumMember(Value = "Tray4")]
        Tray4 = 4,
        [EnumMember(Value = "Tray5")]
        Tray5 = 5,
        [EnumMember(Value = "MultiPurposeTray")]
        MultiPurposeTray = 6
    }
}
