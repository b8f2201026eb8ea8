/*
 * A single flag for whether diagnostics upload is enabled, with a change event.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IDiagnosticsConfiguration
{
    event EventHandler? ConfigurationChanged;

    bool IsDiagnosticsUploadEnabled { get; }

    void Update(bool isDiagnosticsUploadEnabled);
}
