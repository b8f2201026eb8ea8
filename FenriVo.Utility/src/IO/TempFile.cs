/*
 * Chooses a random file path under a directory and deletes that file as native cleanup.
 */
using FenriVo.Utility.System;
using System;
using System.IO;

namespace FenriVo.Utility.IO
{
	public sealed class TempFile : NativeResource
	{
		public TempFile() : this(Path.GetTempPath())
		{
		}

		public TempFile(DirectoryInfo directory) : this(directory?.FullName)
		{
		}

		public TempFile(string path)
		{
			path.ThrowIfNull(nameof(path));

			// Only a path is built here; the file itself is not created.
			Info = new FileInfo(Path.Combine(path, Path.GetRandomFileName()));
		}

		public FileInfo Info { get; }
		public string FullName => Info.FullName;

		protected override void DisposeNative()
		{
			try
			{
				// Errors during the delete are swallowed, so cleanup never throws.
				Info.Delete();
			}
			catch (Exception)
			{
			}
		}
	}
}
