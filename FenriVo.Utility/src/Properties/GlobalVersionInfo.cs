namespace FenriVo.Utility.Properties
{
	/// <summary>
	/// Shared text for assembly attributes; these constants are compiled into every caller.
	/// </summary>
	public static class GlobalVersionInfo
	{
		public const string CompanyName = "Example Software";
		public const string CompanyFullName = "Example Software Ltd";
		public const string Year = "2017";
		public const string Copyright = "Copyright © 2017 - Example Software Ltd";
	}
}
