using System;
using System.IO;

namespace Otamangle.Sources
{
    /// <summary>
    /// Represents an image on disk.
    /// </summary>
    public class ImageSourceItem : Otamangle.Interfaces.ISourceItem, IDisposable
    {
        private string _file;
        private string _folder;
        private string _tempFile;
        private string _tempFolder;
        private string _rootFolder;

        /// <summary>
        /// Intializes a new instance of the <see cref="ImageSourceItem"/> class.
        /// </summary>
        /// <param name="tempFolder">The folder in which to store the extracted image.</param>
        /// <param name="folder">The folder containing the image.</param>
        /// <param name="file">The name of the file.</param>
        /// <param name="rootFolder">The root folder, used to determine the image's relative path.</param>
        public ImageSourceItem(string tempFolder, string folder, string file, string rootFolder)
        {
            _tempFolder = tempFolder;
            _folder = folder;
            _file = file;
            _rootFolder = rootFolder;
        }

        #region ISourceItem Members

        public override string ToString()
        {
            // This gives the path relative to the root; _folder must start with _rootFolder. For
            // example, root C:\comics and folder C:\comics\vol1 give "vol1/page.png".
            return _folder.Substring(_rootFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + "/" + _file;
        }

        public string GetImage()
        {
            // File.Copy does not overwrite, so it throws if this temp name already exists,
            // including when GetImage is called twice before Dispose.
            _tempFile = Path.Combine(_tempFolder, _file.Replace("\\", "_").Replace("/", "_"));
            var sourceFile = Path.Combine(_folder, _file);

            File.Copy(sourceFile, _tempFile);

            return _tempFile;
        }

        public void Dispose()
        {
            // Deletes only the copy made by the last GetImage call, and does nothing if GetImage
            // was never called.
            if (_tempFile != null && File.Exists(_tempFile))
                File.Delete(_tempFile);
        }

        #endregion
    }
}
