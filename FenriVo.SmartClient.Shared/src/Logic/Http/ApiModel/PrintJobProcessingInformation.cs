/*
 * Each string in InformationEndpoints becomes its own service element, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobProcessingInformation
    {
        #region Public properties

        [XmlElement("service")]
        public List<string> InformationEndpoints { get; set; } = new();

        #endregion
    }
}
