using System;
using System.Diagnostics.CodeAnalysis;

namespace FenriVo.SmartClient.Shared.Logic.Events;

// We need to name the type EventHandler to keep consistency with all other event handling.
[SuppressMessage("ReSharper", "TypeNameIsEqualToContainingNamespace")]
public delegate void EventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs args)
    where TEventArgs : EventArgs;
