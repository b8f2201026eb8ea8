/*
 * Builds Strict-Transport-Security header values with max-age given in whole seconds.
 */
namespace FenriVo.Utility.Net.Http;

public static class StrictTransportSecurity
{
    private const string MaxAgePattern = "max-age={0}";
    private const string IncludeSubDomainsPostfix = ";includeSubDomains";

    public static string ExcludeSubDomains(TimeSpan maxAge)
    {
        // The cast truncates fractions, and the invariant culture keeps digits plain; one day
        // gives "max-age=86400", and IncludeSubDomains appends ";includeSubDomains".
        return string.Format(
            global::System.Globalization.CultureInfo.InvariantCulture,
            MaxAgePattern,
            (long)maxAge.TotalSeconds);
    }

    public static string IncludeSubDomains(TimeSpan maxAge)
    {
        return ExcludeSubDomains(maxAge) + IncludeSubDomainsPostfix;
    }
}
