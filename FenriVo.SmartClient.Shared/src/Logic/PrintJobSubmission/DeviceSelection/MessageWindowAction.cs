/*
 * The answers a message window gives. Cancel is 0 and Continue is 1.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public enum MessageWindowAction
{
    Cancel,
    Continue
}
