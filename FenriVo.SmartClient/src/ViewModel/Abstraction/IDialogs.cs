/*
 * Opens the app's dialogs: named Show and Close calls, alerts, info messages with a button list,
 * and a quit confirmation that returns a bool.
 */
using System.Collections.Generic;
using FenriVo.SmartClient.Logic.Immutable;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IDialogs
    {
        void ShowConnectUFODialog();
        void ShowStatusView();
        void CloseStatusView();
        void ShowDeviceSelectionDialog();
        void ShowLocationSelectionDialog();
        void ShowAlert(string title, string message);
        void ShowInfo(string title, string message, List<ButtonConfiguration> buttons);
        bool ShowConfirmQuitDialog();
    }
}
