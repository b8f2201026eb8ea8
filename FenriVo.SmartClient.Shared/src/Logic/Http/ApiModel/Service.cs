/*
 * An XML service element whose type attribute names the service and serves as its Key; endpoint
 * elements follow with no wrapper.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class Service : IKeyed<string>
    {
        #region Public properties

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlElement("endpoint")]
        public KeyedList<string, EndPoint> EndPoints { get; set; } = new();

        /// <summary>
        /// XmlIgnore keeps the derived key out of the XML.
        /// </summary>
        [XmlIgnore]
        public string Key
        {
            get
            {
                return Type;
            }
        }

        #endregion
    }
}
