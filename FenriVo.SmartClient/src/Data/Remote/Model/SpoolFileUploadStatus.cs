namespace FenriVo.SmartClient.Data.Remote.Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies various spool file upload status configuration options
    /// </summary>
    public enum SpoolFileUploadStatus
    {
        /// <summary>Completed will trigger the usual processing of the uploaded file</summary>
        [EnumMember(Value = "Completed")]
        Completed = 0,

        /// <summary>Failed indicates that the upload was not successful and the print device should try again</summary>
        [EnumMember(Value = "Failed")]
        Failed = 1,
    }
}
