/*
 * Three-bit field at bits 0 to 2, values 0 to 7, so it sits below the duplex bits 3 and 4 without
 * overlap.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum StapleFinishingCode : ulong
    {
        NoStapling = 0x0000,
        StaplingLeftUpper = 0x0001,
        StaplingLeftLower = 0x0002,
        StaplingRightUpper = 0x0003,
        StaplingRightLower = 0x0004,
        SaddleStitch = 0x0005,
        StaplingDoubleLeft = 0x0006,
        StaplingDoubleTop = 0x0007
    }
}
