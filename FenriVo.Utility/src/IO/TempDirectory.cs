/*
 * Creates a uniquely named directory under a given path and deletes it, with everything inside, as
 * native cleanup.
 */
using FenriVo.Utility.System;
using System;
using System.IO;

namespace FenriVo.Utility.IO
{
	public sealed class TempDirectory : NativeResource
	{
		public TempDirectory() : this(Path.GetTempPath())
		{
		}

		public TempDirectory(DirectoryInfo directory) : this(directory?.FullName)
		{
		}

		public TempDirectory(string path)
		{
			path.ThrowIfNull(nameof(path));

			// The directory is created right away, with a random name, under the path.
			Info = Directory.CreateDirectory(Path.Combine(path, Path.GetRandomFileName()));
		}

		public DirectoryInfo Info { get; }
		public string FullName => Info.FullName;

		protected override void DisposeNative()
		{
			try
			{
				// Deletes recursively; any failure, such as a locked file, is ignored.
				Info.Delete(true);
			}
			catch (Exception)
			{
			}
		}
	}
}
