// This module has been generated automatically.
// Do not make any manual changes!

namespace FenriVo.ViewModel.Properties;

/// <summary>
/// Const values are copied into each place in this assembly that uses them.
/// </summary>
internal static class VersionInfo
{
    public const string ProjectName = @"View Model Library";
    public const string ApplicationName = @"View Model Library";
    public const string Version = @"0.2.1.0";
    public const string Description = @"NT-ware View Model Library";
}
