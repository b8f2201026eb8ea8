/*
 * Requests processing for jobs: the list root holds momjobprocessingrequest elements, each with a
 * jobid attribute, jobinformation elements and one process element describing the step.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobProcessingRequest
    {
        #region Public properties

        [XmlAttribute("jobid")]
        public Guid JobId { get; set; }

        /// <summary>
        /// Repeated jobinformation elements with no wrapper; the service children of each element
        /// fill one PrintJobProcessingInformation.
        /// </summary>
        [XmlElement("jobinformation")]
        public List<PrintJobProcessingInformation> JobInformation { get; set; } = new();

        [XmlElement("process")]
        public PrintJobProcess Process { get; set; } = new();

        #endregion
    }

    [XmlRoot("momjobprocessingrequests")]
    public sealed class PrintJobProcessingRequestList
    {
        #region Public properties

        [XmlAttribute("version")]
        public string Version { get; set; } = "1.0";

        [XmlElement("momjobprocessingrequest")]
        public List<PrintJobProcessingRequest> Requests { get; set; } = new();

        #endregion
    }
}
