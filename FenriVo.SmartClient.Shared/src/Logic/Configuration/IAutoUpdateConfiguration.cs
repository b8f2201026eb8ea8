/*
 * A single auto-update setting, its update method and a change event.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IAutoUpdateConfiguration
{
    event EventHandler? ConfigurationChanged;

    bool LaunchUpdateOnStart { get; }

    void Update(bool launchUpdateOnStart);
}
