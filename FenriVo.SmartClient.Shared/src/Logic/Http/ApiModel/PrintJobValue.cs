/*
 * A named text value of a print job: the name attribute also serves as its Key in a KeyedList, and
 * the element text holds the value.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobValue : IKeyed<string>
    {
        #region  Public properties

        [XmlAttribute("name")]
        public string? Name { get; set; }

        [XmlText]
        public string? Value { get; set; }

        public string Key
        {
            get
            {
                return Name;
            }
        }

        #endregion
    }
}
