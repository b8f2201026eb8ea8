/*
 * Top-level view model exposing four observable IValue<bool> flags and ShowStatusCommand;
 * IsRegistered and IsCurrentlyRefreshing also appear on IStatusViewModel.
 */
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IMainViewModel
    {
        IValue<bool> IsRegistered { get; }
        IValue<bool> IsCurrentlyRefreshing { get; }
        IValue<bool> HasAccessToken { get; }
        IValue<bool> ShouldShowGlobalConfirmQuitDialog { get; }

        Command ShowStatusCommand { get; }
    }
}
