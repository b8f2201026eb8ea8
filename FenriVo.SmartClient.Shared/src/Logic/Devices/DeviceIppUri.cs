/*
 * Wraps a device's IPP endpoint Uri in its own distinct type.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class DeviceIppUri : StrongReferenceType<Uri>
{
    public DeviceIppUri(Uri value)
        : base(value)
    { }
}
