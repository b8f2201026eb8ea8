/*
 * Holds an immutable pair of display text and the action that goes with it.
 */
using System;

namespace FenriVo.SmartClient.Shared.ViewModel;

public sealed class ButtonConfiguration(string text, Action action) {
    public string Text { get; } = text;
    public Action Action { get; } = action;
}
