namespace FenriVo.SmartClient.Data.Remote.Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies various kinds of printer monitoring rules
    /// </summary>
    public enum PrinterMonitoringRuleType
    {
        /// <summary>Indicates that matched printers are supported for secure print</summary>
        [EnumMember(Value = "SecurePrint")]
        SecurePrint = 0,

        /// <summary>Indicates that matched printers are supported for additional printer monitoring</summary>
        [EnumMember(Value = "Additional")]
        Additional = 1,

        /// <summary>Indicates that matched printers are supported for accounting-only printer monitoring</summary>
        [EnumMember(Value = "AccountingOnly")]
        AccountingOnly = 2,
    }
}
