/*
 * Strongly typed Guid identifier; the constructor hands the Guid to the StrongGuid base unchanged.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using System;
using FenriVo.Utility.System;

public sealed class SmartClientInstallerId : StrongGuid<SmartClientInstallerId>
{
    public SmartClientInstallerId(Guid value) : base(value)
    {
    }
}
