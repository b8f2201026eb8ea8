/*
 * Gives a printer's address its own strong URI type, built from a plain Uri or from a decoded
 * UriValue.
 */
using System;

using FenriVo.Ipp.Codec.Attributes.Values;

namespace FenriVo.Ipp.Logic.Printers
{
    public sealed class PrinterUri : StrongUri
    {
        public PrinterUri(Uri value)
            : base(value)
        {
        }

        public PrinterUri(UriValue uriValue)
            : base(uriValue.Value)
        {
        }
    }
}
