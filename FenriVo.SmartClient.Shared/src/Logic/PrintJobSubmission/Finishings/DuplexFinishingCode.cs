/*
 * Duplex field in bits 3 and 4: long edge is 8, short edge is 16, and front page is 24.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

public enum DuplexFinishingCode : ulong
{
    Simplex = 0,
    DuplexLongEdge = (ulong) 1 << 3,
    DuplexShortEdge = (ulong) 2 << 3,
    DuplexFrontPage = (ulong) 3 << 3
}
