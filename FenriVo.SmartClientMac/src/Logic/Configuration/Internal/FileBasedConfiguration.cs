/*
 * Base for configuration objects persisted as JSON files, where the object serializes itself and
 * is filled by populating its own properties. Each file has a companion with the same name and the
 * extension .temp. Saving writes the temp file, reads it back as a check, then replaces the main
 * file with it. Loading falls back to the temp file when the main file is missing or fails to
 * load. Subclasses raise NotifyConfigurationChanged, subscribe ConfigurationChanged to
 * SaveWithFallback, and may override Load and Save to change the file format.
 */
using System;
using System.ComponentModel;
using System.IO;
using Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.Utility;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    internal abstract class FileBasedConfiguration
    {
        private readonly NSFileAttributes fileAttributes;
        private readonly JsonSerializerSettings jsonSerializerSettings;
        /// <summary>
        /// Serializes SaveWithFallback calls on this instance; loads are not locked.
        /// </summary>
        private readonly object writeLock = new object();

        protected FileBasedConfiguration(FilePermission filePermission)
        {
            jsonSerializerSettings = new JsonSerializerSettings
            {
                Converters =
                {
                    new StrongTypeJsonConverter(),
                    new StringEnumConverter()
                }
            };
            // The permissions take effect only when TouchFile creates a file that does not yet
            // exist.
            fileAttributes = new NSFileAttributes { PosixPermissions = MapToPosixPermissionsInteger(filePermission) };
        }

        protected event EventHandler ConfigurationChanged;

        protected void LoadWithFallback(FileInfo filePath)
        {
            filePath.ThrowIfNull(nameof(filePath));

            var fallbackFilePath = GetFallbackFilePath(filePath);

            if (filePath.Exists)
            {
                try
                {
                    Load(filePath);
                }
                catch (Exception) when (fallbackFilePath.Exists)
                {
                    Load(fallbackFilePath);
                }
            }
            else
            {
                // If neither file exists, Load does nothing and the defaults remain.
                Load(fallbackFilePath);
            }
        }

        protected virtual void Load(FileInfo filePath)
        {
            filePath.ThrowIfNull(nameof(filePath));

            if (filePath.Exists)
            {
                using (StreamReader fileStream = filePath.OpenText())
                {
                    ReadJson(fileStream);
                }
            }
        }

        protected void ReadJson(StreamReader streamReader)
        {
            using (var fileReader = new JsonTextReader(streamReader))
            {
                var serializer = JsonSerializer.Create(jsonSerializerSettings);

                // Populate fills this existing instance, so properties missing from the file keep
                // their current values.
                serializer.Populate(fileReader, this);
            }
        }

        protected void SaveWithFallback(FileInfo filePath)
        {
            filePath.ThrowIfNull(nameof(filePath));

            lock (writeLock)
            {
                var fallbackFilePath = GetFallbackFilePath(filePath);
                Save(fallbackFilePath);
                // Reading the freshly written file back surfaces write or format errors before the
                // main file is touched, and also repopulates this instance from it.
                Load(fallbackFilePath);

                if (filePath.Exists)
                {
                    // Between this delete and the move only the temp file holds the data, which is
                    // the case LoadWithFallback covers by reading it.
                    filePath.Delete();
                }

                fallbackFilePath.MoveTo(filePath.FullName);
            }
        }

        protected virtual void Save(FileInfo filePath)
        {
            filePath.ThrowIfNull(nameof(filePath));

            // Creates the file with the configured permissions first, so that CreateText, which
            // truncates an existing file, keeps those permissions.
            TouchFile(filePath);

            using (StreamWriter fileStream = filePath.CreateText())
            {
                WriteJson(fileStream);
            }
        }

        protected void WriteJson(StreamWriter streamWriter)
        {
            var serializer = JsonSerializer.Create(jsonSerializerSettings);

            serializer.Serialize(streamWriter, this);
        }

        protected void TouchFile(FileInfo filePath)
        {
            if (!filePath.Exists)
            {
                using (var contents = NSData.FromString(string.Empty))
                using (var fileManager = new NSFileManager())
                {
                    fileManager.CreateFile(filePath.ToString(), contents, fileAttributes);
                }
            }
        }

        protected void NotifyConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private static short MapToPosixPermissionsInteger(FilePermission filePermission)
        {
            switch (filePermission)
            {
                case FilePermission.ReadAllWriteOwner:
                    // 420 is octal 644: the owner can read and write, group and others can read.
                    return 420;
                case FilePermission.ReadWriteOwner:
                    // 384 is octal 600: only the owner can read and write.
                    return 384;
                default:
                    throw new InvalidEnumArgumentException(nameof(filePermission), (int)filePermission,
                        typeof(FilePermission));
            }
        }

        private FileInfo GetFallbackFilePath(FileInfo filePath)
        {
            // For example, /a/b/config.json becomes /a/b/config.temp.
            return new FileInfo(Path.ChangeExtension(filePath.FullName, "temp"));
        }
    }
}
