/*
 * Collects the calls that open and close the client's dialogs and views. These cover connect,
 * status, device selection and location selection, plus alerts, info messages with buttons, quit
 * confirmation and a save file picker.
 */
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IDialogs
{
    #region Connect UFO

    void ShowConnectUFODialog();

    #endregion

    #region Status

    void ShowStatusView();
    void CloseStatusView();

    #endregion

    #region Device Selection

    void ShowDeviceSelectionDialog();
    void HideDeviceSelectionDialog();

    #endregion

    #region Location Selection

    void ShowLocationSelectionDialog();

    #endregion

    #region Methods

    void ShowAlert(string title, string message);

    void ShowInfo(string title, string message, List<ButtonConfiguration> buttons);

    bool ShowConfirmQuitDialog();

    /// <summary>
    /// The result is nullable, so callers must handle getting no file back.
    /// </summary>
    System.IO.FileInfo? ShowSaveFileDialog(string fileName, string extension);

    #endregion
}
