using System.Runtime.Serialization;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

/// <summary>
/// The Cups Request Types.
/// </summary>
internal enum CupsRequestType
{
    /// <summary>
    /// It indicates an undefined request type.
    /// </summary>
    [EnumMember(Value = nameof(Undefined))]
    Undefined,
    
    /// <summary>
    /// This request requires information about the job respective to the given JobId.
    /// </summary>
    [EnumMember(Value = nameof(JobInformation))]
    JobInformation
}
