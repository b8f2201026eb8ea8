namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;

    /// <summary>
    /// Rest API media type configuration helper
    /// </summary>
    internal struct MediaTypeConfiguration
    {
        /// <summary>Gets or sets the json request formatter</summary>
        public MediaTypeFormatter RequestFormatter;

        /// <summary>Gets or sets the json response formatter</summary>
        public MediaTypeFormatter ResponseFormatter;

        /// <summary>Gets or sets the HTTP accept header value</summary>
        public MediaTypeHeaderValue AcceptHeader;
    }
}
