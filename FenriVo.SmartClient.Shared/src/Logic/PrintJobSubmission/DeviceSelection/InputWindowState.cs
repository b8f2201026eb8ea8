/*
 * Input window states: asking for a public print user, or reporting that resolving one failed.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public enum InputWindowState
{
    EnterPublicPrintUser,
    FailedToResolvePublicPrintUser
}
