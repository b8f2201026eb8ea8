/*
 * Exposes a web submission URL, the remote server's online state and a token check command.
 */
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IWebSubmissionViewModel
{
    IValue<string> Url { get; }

    /// <summary>
    /// A plain bool, unlike the two observable online flags below.
    /// </summary>
    bool RemoteServerIsCheckable { get; }

    IValue<bool> RemoteServerIsOnline { get; }
    IValue<bool> ClientIsCheckingOnlineStatus { get; }

    Command CheckToken { get; }
}
