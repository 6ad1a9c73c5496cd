/*
 * Extracts one image from a RAR archive into a temporary file on demand and deletes that file on
 * disposal.
 */
using System;
using System.IO;
using System.Linq;
using Otamangle.Interfaces;
using NUnrar;

namespace Otamangle.Sources
{
	public class RarSourceItem : ISourceItem, IDisposable
	{
		private string _file;
		private string _archive;
		private string _folder;
		private string _tempFile;
		private string _tempFolder;

		public RarSourceItem(string tempFolder, string folder, string archive, string file)
		{
			_tempFolder = tempFolder;
			_folder = folder;
			_archive = archive;
			_file = file;
		}

		public override string ToString()
		{
			return _archive + "/" + Path.GetFileName(_file);
		}

		public string GetImage()
		{

			// Flattens archive name and entry path into one file name, e.g. a.rar and ch1/p01.jpg
			// give a_rar_ch1_p01.jpg.
			_tempFile = Path.Combine(_tempFolder, _archive.Replace(".", "_") + "_" + _file.Replace("\\", "_").Replace("/", "_"));

			var archive = RarArchive.Open(Path.Combine(_folder, _archive));
			// First throws if no entry has exactly this path.
			var archiveItem = archive.Entries.First(e => e.FilePath == _file);
			archiveItem.ExtractToFile(_tempFile, PathOptions.Overwrite);

			return _tempFile;
		}

		public void Dispose()
		{
			// Nothing to delete until GetImage has run.
			if (_tempFile != null && File.Exists(_tempFile))
			{
				File.Delete(_tempFile);
			}
		}
	}
}
