/*
 * Two-bit field at bits 3 and 4: 0x8 is 1<<3, 0x18 is 3<<3.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum DuplexFinishingCode : ulong
    {
        Simplex = 0x0,
        DuplexLongEdge = 0x8,
        DuplexShortEdge = 0x10,
        DuplexFrontPage = 0x18
    }
}
