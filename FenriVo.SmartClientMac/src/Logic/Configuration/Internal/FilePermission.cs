namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

/// <summary>
/// Represents the file permissions that determine the read and write access to a file.
/// </summary>
internal enum FilePermission
{
    /// <summary>
    /// Represents the file permission where all users have read access and the owner has write access.
    /// Equivalent to:
    /// <list type="bullet">
    /// <item>rw: for the owner</item>
    /// <item>r: for other users</item>
    /// </list>
    /// </summary>
    ReadAllWriteOwner,
    
    /// <summary>
    /// Represents the file permission where the owner has read and write access.
    /// Equivalent to:
    /// <list type="bullet">
    /// <item>rw: for the owner</item>
    /// <item>nothing: for other users</item>
    /// </list>
    /// </summary>
    ReadWriteOwner,
}
