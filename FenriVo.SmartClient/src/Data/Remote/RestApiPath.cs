namespace FenriVo.SmartClient.Data.Remote
{
    /// <summary>
    /// Rest API path helper class
    /// </summary>
    internal static class RestApiPath
    {
        /// <summary>The job information service path.</summary>
        public const string JobInformation = Base + "/services/jobinformation";

        /// <summary>The spool storage service path.</summary>
        public const string SpoolStorage = Base + "/services/spoolstorage";

        /// <summary>The job processing service path.</summary>
        public const string JobProcessing = Base + "/services/jobprocessing";

        /// <summary>The IPP service path.</summary>
        public const string Ipp = "/ipp";

        /// <summary>
        /// Prefix for the service paths above, so JobInformation is
        /// "/rest/1.0/services/jobinformation"; Ipp does not use it. Changing it moves all three
        /// service routes together.
        /// </summary>
        private const string Base = "/rest/1.0";
    }
}
