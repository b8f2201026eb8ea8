/*
 * Gives a device's mailbox number, a ushort, its own distinct type.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System.Diagnostics.CodeAnalysis;
using FenriVo.Utility.System;

public sealed class DeviceCpcaMailbox : StrongValueType<ushort>
{
    public DeviceCpcaMailbox([NotNull] ushort value)
        : base(value)
    { }
}
