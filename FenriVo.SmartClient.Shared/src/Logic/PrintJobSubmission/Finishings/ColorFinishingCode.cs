/*
 * Color bits 21 and 22 of a ulong: Color is 2097152, BW is 4194304, and TwoColor sets both bits.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

public enum ColorFinishingCode : ulong
{
    Automatic = 0,
    Color = (ulong) 1 << 21,
    BW = (ulong) 1 << 22,
    TwoColor = (ulong) 3 << 21
}
