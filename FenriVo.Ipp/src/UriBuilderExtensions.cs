/*
 * Converts a builder's web scheme to its IPP counterpart in place: http becomes ipp and https
 * becomes ipps, while ipp and ipps are kept. Any other scheme throws ArgumentException.
 */
using System;

namespace FenriVo.Ipp
{
    internal static class UriBuilderExtensions
    {
        public static UriBuilder ToIppUri(this UriBuilder uriBuilder)
        {
            switch (uriBuilder.Scheme)
            {
                case "http":
                    uriBuilder.Scheme = "ipp";
                    break;
                case "https":
                    uriBuilder.Scheme = "ipps";
                    break;
                case "ipp":
                case "ipps":
                    // ok
                    break;
                default:
                    throw new ArgumentException();
            }

            // Returns the same instance, so calls can be chained.
            return uriBuilder;
        }
    }
}
