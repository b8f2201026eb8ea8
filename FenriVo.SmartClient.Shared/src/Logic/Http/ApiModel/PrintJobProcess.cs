/*
 * One processing step for a job: type, id and wait are XML attributes, and parameter elements hold
 * named values. The three XmlIgnore properties read and write specific parameters by name through
 * Parameters, so they are not serialized separately.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobProcess
    {
        #region Private types

        /// <summary>
        /// Parameter names used as keys in Parameters; the typed properties below are only views
        /// over these entries.
        /// </summary>
        private const string OutputPrinterParameterName = "$ForceOutputToPrinter";
        private const string OutputPrinterNameParameterName = "JobPrinterModelName";
        private const string OutputPrinterIdParameterName = "PrinterID";

        #endregion

        #region Public properties

        [XmlAttribute("type")]
        public string ProcessType { get; set; }

        [XmlElement("parameter")]
        public KeyedList<string, Parameter> Parameters { get; set; } = new();

        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// Serialized as the wait attribute, which XmlSerializer writes as true or false.
        /// </summary>
        [XmlAttribute("wait")]
        public bool MustWait { get; set; }

        [XmlIgnore]
        public string OutputPrinter
        {
            get
            {
                // Returns the stored text without parsing; the setter wraps the value in a new
                // Parameter named by the constant and passes it to Parameters.Set.
                return Parameters[OutputPrinterParameterName].Value;
            }
            set
            {
                Parameters.Set(new Parameter() { Name = OutputPrinterParameterName, Value = value });
            }
        }

        [XmlIgnore]
        public string OutputPrinterName
        {
            get
            {
                return Parameters[OutputPrinterNameParameterName].Value;
            }
            set
            {
                Parameters.Set(new Parameter() { Name = OutputPrinterNameParameterName, Value = value });
            }
        }

        [XmlIgnore]
        public string OutputPrinterId
        {
            get
            {
                return Parameters[OutputPrinterIdParameterName].Value;
            }
            set
            {
                Parameters.Set(new Parameter() { Name = OutputPrinterIdParameterName, Value = value });
            }
        }

        #endregion
    }
}
