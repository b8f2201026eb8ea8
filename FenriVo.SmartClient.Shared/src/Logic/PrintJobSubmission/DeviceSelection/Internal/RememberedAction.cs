using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Entity with information about an user selection during device selection that should be remembered until a certain time.
/// </summary>
internal sealed class RememberedAction : SelectedAction, IRememberedAction
{
    #region Initialize object

    /// <summary>
    /// Initializes a new instance of the <see cref="RememberedAction"/> class with the specified action and expiry time.
    /// </summary>
    /// <param name="action">The action to be remembered.</param>
    /// <param name="rememberedUntil">The point in time until which the action is remembered.</param>
    public RememberedAction(ISelectedAction action, DateTime rememberedUntil)
    {
        // The action and printer are copied from the given selection, so the remembered entry is a
        // separate object with an added expiry.
        action.ThrowIfNull(nameof(action));

        Action = action.Action;
        Printer = action.Printer;
        RememberedUntil = rememberedUntil;
    }

    #endregion

    /// <summary>
    /// Expiry timestamp for this selection action.
    /// </summary>
    public DateTime RememberedUntil { get; }
}
