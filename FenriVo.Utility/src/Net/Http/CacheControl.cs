/*
 * Cache-Control value telling caches to keep no copy of the response.
 */
namespace FenriVo.Utility.Net.Http
{
	public static class CacheControl
	{
		public const string NoStore = "no-store";
	}
}
