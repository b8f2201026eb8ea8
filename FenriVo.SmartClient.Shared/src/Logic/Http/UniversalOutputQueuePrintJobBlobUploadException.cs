using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using System;
using System.Net.Http;

namespace FenriVo.SmartClient.Shared.Logic.Http
{
    /// <summary>
    /// Represents errors that occur when uploading universal output queue print job blobs.
    /// </summary>
    public class UniversalOutputQueuePrintJobBlobUploadException : RemoteServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UniversalOutputQueuePrintJobBlobUploadException"/> class.
        /// </summary>
        public UniversalOutputQueuePrintJobBlobUploadException(HttpResponseMessage response) : base(response, (string?)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UniversalOutputQueuePrintJobBlobUploadException"/> class.
        /// </summary>
        public UniversalOutputQueuePrintJobBlobUploadException(HttpResponseMessage response, Error error) : base(response, null, error)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UniversalOutputQueuePrintJobBlobUploadException"/> class.
        /// </summary>
        public UniversalOutputQueuePrintJobBlobUploadException(HttpResponseMessage response, Exception innerException) : base(response, null, innerException)
        {
        }
    }
}
