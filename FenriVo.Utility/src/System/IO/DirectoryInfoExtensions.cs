/*
 * Builds DirectoryInfo and FileInfo objects for paths below a directory by combining its FullName
 * with relative names. Constructing them does not touch the disk, so the returned entries may not
 * exist.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenriVo.Utility.System.IO;

public static class DirectoryInfoExtensions
{
    public static DirectoryInfo GetDirectory([NotNull] this DirectoryInfo directoryInfo,
        [NotNull] string subDirectoryName)
    {
        directoryInfo.ThrowIfNull();
        subDirectoryName.ThrowIfNull();

        // Path.Combine drops the base when subDirectoryName is rooted, so the result can lie
        // outside directoryInfo.
        return new DirectoryInfo(Path.Combine(directoryInfo.FullName, subDirectoryName));
    }

    public static DirectoryInfo GetDirectory([NotNull] this DirectoryInfo directoryInfo,
        [NotNull] params string[] subDirectoryNames)
    {
        directoryInfo.ThrowIfNull();
        subDirectoryNames.ThrowIfNull();

        // FullName is prepended so that all parts go through one Path.Combine call; an empty array
        // yields the directory itself.
        return new DirectoryInfo(Path.Combine(new[] { directoryInfo.FullName }
            .Concat(subDirectoryNames).ToArray()));
    }

    public static FileInfo GetFile([NotNull] this DirectoryInfo directoryInfo, [NotNull] string fileName)
    {
        directoryInfo.ThrowIfNull();
        fileName.ThrowIfNull();

        return new FileInfo(Path.Combine(directoryInfo.FullName, fileName));
    }
}
