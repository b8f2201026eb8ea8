/*
 * Monitoring rule kinds with explicit values 0 to 2, so their numbers stay fixed even if the
 * members are reordered.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public enum PrinterMonitoringRuleType
{
    [EnumMember(Value = "SecurePrint")]
    SecurePrint=0,
    [EnumMember(Value = "Additional")]
    Additional=1,
    [EnumMember(Value = "AccountingOnly")]
    AccountingOnly=2
}
