/*
 * A selected action together with the time until which it stays remembered.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IRememberedAction : ISelectedAction
{
    DateTime RememberedUntil { get; }
}
