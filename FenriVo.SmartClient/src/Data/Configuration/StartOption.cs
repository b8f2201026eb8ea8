namespace FenriVo.SmartClient.Data.Configuration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies various startup options for SMARTClient
    /// </summary>
    public enum StartOption
    {
        /// <summary>Start SMARTClient directly after the installation has finished.</summary>
        [EnumMember(Value = "Direct")]
        Direct = 0,

        /// <summary>Start SMARTClient after a reboot has been completed by the user.</summary>
        [EnumMember(Value = "Reboot")]
        Reboot = 1,

        /// <summary>Trigger registration, but do not start SMARTClient otherwise.</summary>
        [EnumMember(Value = "Registration")]
        Registration = 2,

        /// <summary>Wait for a manual SMARTClient start by the user before running SMARTClient.</summary>
        [EnumMember(Value = "Manual")]
        Manual = 3,
    }
}
