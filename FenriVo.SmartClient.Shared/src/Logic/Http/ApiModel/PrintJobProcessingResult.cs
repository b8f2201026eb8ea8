/*
 * Reads processing results: the root lists momjobprocessingresult entries, each with a jobid
 * attribute and an error element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobProcessingResult
    {
        #region Public properties

        [XmlAttribute("jobid")]
        public Guid JobId { get; set; }

        /// <summary>
        /// Starts as an empty Error, so it stays non-null when a result has no error element.
        /// </summary>
        [XmlElement("error")]
        public Error Error { get; set; } = new();

        #endregion
    }

    [XmlRoot("momjobprocessingresults")]
    public sealed class PrintJobProcessingResultList
    {
        #region Public properties

        [XmlElement("result")]
        public string? Result { get; set; }

        /// <summary>
        /// Unlike the other lists, version is a child element here, not an attribute.
        /// </summary>
        [XmlElement("version")]
        public string Version { get; set; } = "1.0";

        [XmlElement("momjobprocessingresult")]
        public List<PrintJobProcessingResult> Details { get; set; } = new();

        #endregion
    }
}
