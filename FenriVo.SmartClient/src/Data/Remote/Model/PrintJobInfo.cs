/*
 * Models one print job for XML: an id attribute, finishing options, two endpoint lists and a
 * jobvalues list of named property elements. The typed properties are views over that list, each
 * converting between its .NET type and the stored text on every get and set, so the list alone is
 * what gets serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JetBrains.Annotations;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrintJobInfo
	{
		[XmlArray("jobvalues")]
		[XmlArrayItem("property")]
		public KeyedList<string, PrintJobValue> JobValues { get; set; } = new KeyedList<string, PrintJobValue>();
		
		[XmlElement("finishing")]
		public FinishingOptions Finishing { get; set; } = new FinishingOptions();
		
		/// <summary>
		/// Both endpoint lists use endpoint items but different wrappers, jobinformation and
		/// spoolstorage, which keeps them apart in XML.
		/// </summary>
		[XmlArray("jobinformation")]
		[XmlArrayItem("endpoint")]
		public List<EndPoint> InformationEndpoints { get; set; } = new List<EndPoint>();
		
		[XmlArray("spoolstorage")]
		[XmlArrayItem("endpoint")]
		public List<EndPoint> SpoolStorageEndpoints { get; set; } = new List<EndPoint>();
		
		[XmlAttribute("id")]
		public Guid Id { get; set; }
		
		[XmlIgnore]
		public string JobName
		{
			// Getters dereference the lookup result, so each job value must already exist before
			// its property is read.
			get => this.JobValues[JobNameJobValueName].Value;
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = JobNameJobValueName, 
				Value = value
			});
		}
		
		[XmlIgnore]
		public string UserName
		{
			get => this.JobValues[UserNameJobValueName].Value;
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = UserNameJobValueName, 
				Value = value
			});
		}
		
		[XmlIgnore]
		public DateTime SpoolTime
		{
			get => DateTime.Parse(this.JobValues[SpoolTimeJobValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = SpoolTimeJobValueName,
				Value = value.ToRoundTripString()
			});
		}
		
		[XmlIgnore]
		public Guid ConsumerId
		{
			// Stored in the hyphenated D format, 32 hex digits in five groups, and read back with
			// Guid.Parse.
			get => Guid.Parse(this.JobValues[ConsumerIdJobValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = ConsumerIdJobValueName, 
				Value = value.ToString("D")
			});
		}
		
		[XmlIgnore]
		public uint Copies
		{
			// The text must be an unsigned integer, e.g. "3" reads as 3; a negative or non-numeric
			// value does not parse.
			get => uint.Parse(this.JobValues[CopiesJobValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = CopiesJobValueName, 
				Value = value.ToString()
			});
		}
		
		[XmlIgnore]
		public uint Pages
		{
			get => uint.Parse(this.JobValues[PagesJobValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = PagesJobValueName, 
				Value = value.ToString()
			});
		}
		
		[XmlIgnore]
		public string PageSizeName
		{
			get => this.JobValues[PageSizeNameJobValueName].Value;
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = PageSizeNameJobValueName, 
				Value = value
			});
		}
	
		[XmlIgnore]
		public bool IsColored
		{
			// Only the exact text 1 counts as colored; 0, true or any other text reads as false.
			get => "1".Equals(this.JobValues[IsColoredJobValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = IsColoredJobValueName, 
				Value = value ? "1" : "0"
			});
		}
		
		[XmlIgnore]
		public Uri PreferredJobProcessingUri
		{
			// The Uri constructor needs an absolute URI string, and AbsoluteUri on set likewise
			// requires an absolute Uri.
			get => new Uri(this.JobValues[PreferredJobProcessingUriValueName].Value);
			set => this.JobValues.Set(new PrintJobValue
			{
				Name = PreferredJobProcessingUriValueName,
				Value = value.AbsoluteUri
			});
		}
		
		private const string JobNameJobValueName = "jobname";
		private const string UserNameJobValueName = "username";
		private const string SpoolTimeJobValueName = "spooltime";
		private const string ConsumerIdJobValueName = "consumerid";
		private const string CopiesJobValueName = "copies";
		private const string PagesJobValueName = "pages";
		/// <summary>
		/// Keys match case-sensitively, so SizeName must keep this exact casing to find the value.
		/// </summary>
		private const string PageSizeNameJobValueName = "SizeName";
		private const string IsColoredJobValueName = "color";
		private const string PreferredJobProcessingUriValueName = "$PreferredJobProcessingService";
	}
}
