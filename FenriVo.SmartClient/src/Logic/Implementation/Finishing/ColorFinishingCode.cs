/*
 * Two-bit field at bits 21 and 22: TwoColor 0x600000 equals Color 0x200000 OR BW 0x400000.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum ColorFinishingCode : ulong
    {
        Automatic = 0x0,
        Color     = 0x200000,
        BW        = 0x400000,
        TwoColor  = 0x600000,
    }
}
