/*
 * A StringWriter that reports a chosen Encoding instead of its fixed UTF-16. All constructors lead
 * to one that checks the encoding and stores it.
 */
using FenriVo.Utility.System;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace FenriVo.Utility.IO
{
	public class EncodingStringWriter : StringWriter
	{
		public EncodingStringWriter(Encoding encoding) : this(encoding, new StringBuilder(), CultureInfo.CurrentCulture)
		{
		}

		public EncodingStringWriter(Encoding encoding, StringBuilder sb) : this(encoding, sb, CultureInfo.CurrentCulture)
		{
		}

		public EncodingStringWriter(Encoding encoding, IFormatProvider formatProvider) : this(encoding, new StringBuilder(), formatProvider)
		{
		}

		/// <summary>
		/// A null builder is replaced with a new one, and the encoding is checked only after the
		/// base constructor has run.
		/// </summary>
		public EncodingStringWriter(Encoding encoding, StringBuilder sb, IFormatProvider formatProvider) : base(sb ?? new StringBuilder(), formatProvider)
		{
			encoding.ThrowIfNull(nameof(encoding));

			Encoding = encoding;
		}

		/// <summary>
		/// Only the reported encoding changes, for example so a writer declares UTF-8; the text
		/// itself is still stored as .NET strings.
		/// </summary>
		public override Encoding Encoding { get; }
	}
}
