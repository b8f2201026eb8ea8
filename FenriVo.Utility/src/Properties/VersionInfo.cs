/*
 * Internal constants for this library's name, version and description, visible only within this
 * assembly.
 */
namespace FenriVo.Utility.Properties
{
	internal static class VersionInfo
	{
		public const string ProjectName = "Utility Library";
		public const string ApplicationName = "Utility Library";
		public const string Version = "0.2.1.0";
		public const string Description = "Example Software Utility Library";
	}
}
