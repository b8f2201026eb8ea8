/*
 * Staple placement for data-contract use, serialized by member name.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.Logic.Immutable.Cpca
{
    public enum Stapling
    {
        [EnumMember(Value = "None")]
        None = 0,
        [EnumMember(Value = "TopLeft")]
        TopLeft = 1,
        [EnumMember(Value = "BottomLeft")]
        BottomLeft = 2,
        [EnumMember(Value = "TopRight")]
        TopRight = 3,
        [EnumMember(Value = "BottomRight")]
        BottomRight = 4,
        /// <summary>
        /// From here the numbers stop lining up with StapleFinishingCode: 5 is DualLeft here but
        /// SaddleStitch there, so values 5 to 7 change meaning across a plain cast.
        /// </summary>
        [EnumMember(Value = "DualLeft")]
        DualLeft = 5,
        [EnumMember(Value = "DualTop")]
        DualTop = 6,
        [EnumMember(Value = "DualSaddle")]
        DualSaddle = 7
    }
}
