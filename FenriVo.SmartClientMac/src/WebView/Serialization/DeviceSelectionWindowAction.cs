namespace FenriVo.SmartClientMac.WebView.Serialization;

/// <summary>
/// Represents the different actions that can be performed in the device selection window.
/// </summary>
public enum DeviceSelectionWindowAction
{
    /// <summary>
    /// It indicates the user wants to perform a secure print.
    /// </summary>
    SecurePrint,
    
    /// <summary>
    /// It indicates the user wants to perform a direct print.
    /// </summary>
    DirectPrint,
    
    /// <summary>
    /// It indicates the user wants to cancel the action.
    /// </summary>
    Cancel,
    
    /// <summary>
    /// It indicates the user wants to continue the action.
    /// </summary>
    Continue
}
