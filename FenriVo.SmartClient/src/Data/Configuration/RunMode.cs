namespace FenriVo.SmartClient.Data.Configuration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies the various modes SMARTClient operates in.
    /// </summary>
    public enum RunMode
    {
        /// <summary>One or more SMARTClient components register with UniFLOW Online.</summary>
        [EnumMember(Value = "SmartClientForUniflowOnline")]
        SmartClientForUniflowOnline = 0,

        /// <summary>An IPP server is used in conjunction with UniFLOW Scan.</summary>
        [EnumMember(Value = "IppServerForUniflowServer")]
        IppServerForUniflowServer = 1,

        /// <summary>One or more SMARTClient components register with UniFLOW Online.</summary>
        [EnumMember(Value = "SmartClientWithIppForUniflowOnline")]
        SmartClientWithIppForUniflowOnline = 2,
    }
}
