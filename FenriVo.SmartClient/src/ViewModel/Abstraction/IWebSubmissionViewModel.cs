/*
 * Web-submission model: an observable Url, online-status flags and a CheckToken command;
 * RemoteServerIsCheckable is a plain bool, not an observable IValue.
 */
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IWebSubmissionViewModel
    {
        IValue<string> Url { get; }
        bool RemoteServerIsCheckable { get; }
        IValue<bool> RemoteServerIsOnline { get; }
        IValue<bool> ClientIsCheckingOnlineStatus { get; }
        Command CheckToken { get; }
    }
}
