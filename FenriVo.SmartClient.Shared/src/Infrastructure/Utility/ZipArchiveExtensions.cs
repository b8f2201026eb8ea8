/*
 * Adds a file to a zip archive under its bare name, returning the archive.
 */
using System.IO.Compression;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



public static class ZipArchiveExtensions {
    public static ZipArchive Add(this ZipArchive archive, FileInfo file) {
        archive.CreateEntryFromFile(file.FullName, file.Name);
        return archive;
    }
}
