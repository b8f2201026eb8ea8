/*
 * States of an authorize command, exposed through
 * IConnectUFODialogViewModel.AuthorizeCommandStatus.
 */
namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public enum AuthorizeCommandStatus
    {
        Initial,
        InProgress,
        Success,
        Failure
    }
}
