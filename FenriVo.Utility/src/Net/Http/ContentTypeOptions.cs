/*
 * X-Content-Type-Options value that stops browsers from guessing the media type.
 */
namespace FenriVo.Utility.Net.Http
{
	public static class ContentTypeOptions
	{
		public const string NoSniff = "nosniff";
	}
}
