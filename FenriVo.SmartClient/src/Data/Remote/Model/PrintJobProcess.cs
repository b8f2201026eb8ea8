/*
 * Describes one processing step in XML: type, id and wait attributes plus parameter elements, with
 * three typed properties mapping to named parameters in that list.
 */
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrintJobProcess
	{
		/// <summary>
		/// Parameter names must match exactly, including the $ prefix and casing, since lookup is
		/// case-sensitive.
		/// </summary>
		private const string OutputPrinterParameterName = "$ForceOutputToPrinter";
		private const string OutputPrinterNameParameterName = "JobPrinterModelName";
		private const string OutputPrinterIdParameterName = "PrinterID";
		
		[XmlAttribute("type")]
		public string ProcessType { get; set; }
		
		[XmlAttribute("id")]
		public string Id { get; set; }
		
		/// <summary>
		/// XmlSerializer writes this as true or false in the wait attribute.
		/// </summary>
		[XmlAttribute("wait")]
		public bool MustWait { get; set; }
		
		[XmlIgnore]
		public string OutputPrinter
		{
			// Reading needs the parameter present; setting replaces any same-name entry through
			// Set.
			get => this.Parameters[OutputPrinterParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = OutputPrinterParameterName,
				Value = value
			});
		}
		
		[XmlIgnore]
		public string OutputPrinterName
		{
			get => this.Parameters[OutputPrinterNameParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = OutputPrinterNameParameterName,
				Value = value
			});
		}
		
		[XmlIgnore]
		public string OutputPrinterId
		{
			get => this.Parameters[OutputPrinterIdParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = OutputPrinterIdParameterName,
				Value = value
			});
		}
		
		[XmlElement("parameter")]
		public KeyedList<string, Parameter> Parameters { get; set; } = new KeyedList<string, Parameter>();
	}
}
