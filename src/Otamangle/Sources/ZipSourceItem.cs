/*
 * Represents one image entry inside a zip archive and extracts it to a temp file on demand.
 * GetImage copies the entry's bytes into the temp folder and returns that path, and Dispose
 * deletes the file once written. ToString, archive plus entry name, is the sort key for pages.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace Otamangle.Sources
{
    public class ZipSourceItem : Otamangle.Interfaces.ISourceItem, IDisposable
    {
        private string _file;
        private string _archive;
        private string _folder;
        private string _tempFile;
        private string _tempFolder;

        public ZipSourceItem(string tempFolder, string folder, string archive, string file)
        {
            _tempFolder = tempFolder;
            _folder = folder;
            _archive = archive;
            _file = file;
        }

        #region ISourceItem Members

        public override string ToString()
        {
            return _archive + "/" + Path.GetFileName(_file);
        }

        public string GetImage()
        {
            using (var zipfile = new ZipFile(Path.Combine(_folder, _archive)))
            {
                var entry = zipfile.GetEntry(_file);

                //We need to extract it to a temp folder on the drive because the image processing expects files to be on disk.
                _tempFile = Path.Combine(_tempFolder, (_archive.Replace(".", "_") + "_" + _file.Replace("\\", "_").Replace("/", "_")));

                // The name built above joins the archive name, with its dots replaced, to the
                // entry path, with its separators replaced; e.g. book.zip and ch1/p1.jpg give
                // book_zip_ch1_p1.jpg.
                using (Stream f = File.OpenWrite(_tempFile))
                using (Stream zs = zipfile.GetInputStream(entry))
                {
                    byte[] buffer = new byte[4096];
                    StreamUtils.Copy(zs, f, buffer);
                }

                return _tempFile;
            }
        }

        public void Dispose()
        {
            if (_tempFile != null && File.Exists(_tempFile))
                File.Delete(_tempFile);
        }

        #endregion
    }
}
