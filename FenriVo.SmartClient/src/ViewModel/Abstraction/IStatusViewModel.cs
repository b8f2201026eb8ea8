/*
 * Status view model: three IValue<bool> flags and six IValue<string> fields for server, peer,
 * location, product and installer details, plus ReconnectCommand and ResetLocationCommand. Only
 * the two Command properties are not wrapped in IValue.
 */
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IStatusViewModel
    {
        IValue<bool> IsRegistered { get; }
        IValue<bool> IsCurrentlyRefreshing { get; }
        IValue<bool> IsDiagnosticsUploadEnabled { get; }
        IValue<string> ServerName { get; }
        IValue<string> PeerId { get; }
        IValue<string> LocationName { get; }
        IValue<string> ProductVersion { get; }
        IValue<string> InstallerPackageName { get; }
        IValue<string> InstallerPackageVersion { get; }

        Command ReconnectCommand { get; }
        Command ResetLocationCommand { get; }
    }
}
