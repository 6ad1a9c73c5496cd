// Stand-in for NUnrar: only the members Otamangle calls, handing the RAR reading on to SharpCompress.
using System.Collections.Generic;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace NUnrar
{
	public enum PathOptions
	{
		Overwrite
	}

	public class RarArchive
	{
		public IEnumerable<RarArchiveEntry> Entries { get; private set; }

		public static RarArchive Open(string path)
		{
			var archive = SharpCompress.Archives.Rar.RarArchive.Open(path);
			return new RarArchive { Entries = archive.Entries.Select(e => new RarArchiveEntry(e)).ToList() };
		}
	}

	public class RarArchiveEntry
	{
		private readonly IArchiveEntry _entry;

		internal RarArchiveEntry(IArchiveEntry entry)
		{
			_entry = entry;
		}

		public string FilePath
		{
			get { return _entry.Key; }
		}

		public bool IsDirectory
		{
			get { return _entry.IsDirectory; }
		}

		public void ExtractToFile(string file, PathOptions options)
		{
			_entry.WriteToFile(file, new ExtractionOptions { Overwrite = options == PathOptions.Overwrite });
		}
	}
}
