/*
 * X-XSS-Protection values: off, on, or on with page rendering blocked when detected.
 */
namespace FenriVo.Utility.Net.Http
{
	public static class XssProtection
	{
		public const string Disabled = "0";
		public const string Enabled = "1";
		public const string Block = "1;mode=block";
	}
}
