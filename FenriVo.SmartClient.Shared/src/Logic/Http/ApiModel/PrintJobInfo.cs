/*
 * Describes one print job in XML, where named job values travel as property elements inside a
 * jobvalues wrapper. The typed XmlIgnore properties have no storage of their own and act as views
 * over those entries. Each getter looks up its constant name in JobValues and parses the text.
 * Each setter formats the value and hands a new PrintJobValue to JobValues.Set. PrintJobInfoList
 * carries several jobs under a momjoblist root.
 */
using FenriVo.Utility.System;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class PrintJobInfo
    {
        #region Private constants

        /// <summary>
        /// Entry names inside JobValues; a typed property and an entry added under the same name
        /// refer to one value, so changing a constant changes the name written to the XML.
        /// </summary>
        private const string JobNameJobValueName = "jobname";
        private const string UserNameJobValueName = "username";
        private const string SpoolTimeJobValueName = "spooltime";
        private const string ConsumerIdJobValueName = "consumerid";
        private const string CopiesJobValueName = "copies";
        private const string PagesJobValueName = "pages";
        private const string PageSizeNameJobValueName = "SizeName";
        private const string IsColoredJobValueName = "color";
        private const string PreferredJobProcessingUriValueName = "$PreferredJobProcessingService";

        #endregion

        #region Public properties

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlIgnore]
        public string JobName
        {
            get
            {
                // Looks up the entry whose Key equals the constant; PrintJobValue takes its Key
                // from Name.
                return JobValues[JobNameJobValueName].Value;
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = JobNameJobValueName, Value = value });
            }
        }

        [XmlIgnore]
        public string UserName
        {
            get
            {
                return JobValues[UserNameJobValueName].Value;
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = UserNameJobValueName, Value = value });
            }
        }

        [XmlIgnore]
        public DateTime SpoolTime
        {
            get
            {
                // DateTime.Parse reads the text with the current culture and throws
                // FormatException when it cannot parse it.
                return DateTime.Parse(JobValues[SpoolTimeJobValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = SpoolTimeJobValueName, Value = value.ToRoundTripString() });
            }
        }

        [XmlIgnore]
        public Guid ConsumerId
        {
            get
            {
                // Guid.Parse accepts the standard formats; the setter writes the hyphenated D
                // form, 8-4-4-4-12 hex digits.
                return Guid.Parse(JobValues[ConsumerIdJobValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = ConsumerIdJobValueName, Value = value.ToString("D") });
            }
        }

        [XmlIgnore]
        public uint Copies
        {
            get
            {
                // uint.Parse throws FormatException for non-numeric text and OverflowException for
                // a negative value or one above 4294967295; the setter writes plain decimal
                // digits.
                return uint.Parse(JobValues[CopiesJobValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = CopiesJobValueName, Value = value.ToString() });
            }
        }

        [XmlIgnore]
        public uint Pages
        {
            get
            {
                return uint.Parse(JobValues[PagesJobValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = PagesJobValueName, Value = value.ToString() });
            }
        }

        [XmlIgnore]
        public string PageSizeName
        {
            get
            {
                return JobValues[PageSizeNameJobValueName].Value;
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = PageSizeNameJobValueName, Value = value });
            }
        }

        [XmlIgnore]
        public bool IsColored
        {
            get
            {
                // Only the exact text "1" counts as colored; "0", "true", any other text or a null
                // Value give false.
                return "1".Equals(JobValues[IsColoredJobValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = IsColoredJobValueName, Value = value ? "1" : "0" });
            }
        }

        [XmlIgnore]
        public Uri PreferredJobProcessingUri
        {
            get
            {
                // new Uri throws for null or unparsable text; the setter stores AbsoluteUri, which
                // throws InvalidOperationException for a relative Uri.
                return new Uri(JobValues[PreferredJobProcessingUriValueName].Value);
            }
            set
            {
                JobValues.Set(new PrintJobValue() { Name = PreferredJobProcessingUriValueName, Value = value.AbsoluteUri });
            }
        }

        /// <summary>
        /// Backing store for every XmlIgnore property above; entries with no typed property stay in
        /// the list and are serialized with the rest.
        /// </summary>
        [XmlArray("jobvalues")]
        [XmlArrayItem("property")]
        public KeyedList<string, PrintJobValue> JobValues { get; set; } = new();

        [XmlElement("finishing")]
        public FinishingOptions Finishing { get; set; } = new();

        [XmlArray("jobinformation")]
        [XmlArrayItem("endpoint")]
        public List<EndPoint> InformationEndpoints { get; set; } = new();

        [XmlArray("spoolstorage")]
        [XmlArrayItem("endpoint")]
        public List<EndPoint> SpoolStorageEndpoints { get; set; } = new();

        #endregion
    }

    [XmlRoot("momjoblist")]
    public sealed class PrintJobInfoList
    {
        #region Public properties

        [XmlAttribute("version")]
        public string Version { get; set; } = "1.0";

        /// <summary>
        /// Jobs appear as repeated momjobinfo elements directly under the root, with no wrapper
        /// element.
        /// </summary>
        [XmlElement("momjobinfo")]
        public List<PrintJobInfo> PrintJobInfos { get; set; } = new();

        #endregion
    }
}
