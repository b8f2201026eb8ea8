/*
 * Upload outcome for a spool file. Completed is 0 and Failed is 1, and each EnumMember text
 * matches its name.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public enum SpoolFileUploadStatus
{
    [EnumMember(Value = "Completed")] 
    Completed,

    [EnumMember(Value = "Failed")] 
    Failed
}
