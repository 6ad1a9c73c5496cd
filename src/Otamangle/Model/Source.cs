using System;
using System.Collections.Generic;
using System.Linq;
using Otamangle.Interfaces;
using Otamangle.Sources;

namespace Otamangle.Model
{
    /// <summary>
    /// Helper class for getting source comics.
    /// </summary>
    public class Source
    {
        /// <summary>
        /// Gets the comics from the specified file or folder.
        /// </summary>
        /// <param name="tempFolder">The folder to use for temporary file extraction.</param>
        /// <param name="fileOrFolder">The file or folder in which to search for comics.</param>
        /// <returns></returns>
        public static ISourceItem[] GetItems(String tempFolder, String fileOrFolder)
        {
            List<ISourceItem> items = new List<ISourceItem>();

            // This recurses: a folder expands to all its files and subfolders. A file yields items
            // only if it is a .zip, .rar or image. Other files and nonexistent paths yield an
            // empty array.
            if (System.IO.Directory.Exists(fileOrFolder))
            {
                //folder
                string[] files = System.IO.Directory.GetFiles(fileOrFolder);
                string[] dirs = System.IO.Directory.GetDirectories(fileOrFolder);
                List<string> filesAndDirs = new List<string>();
                filesAndDirs.AddRange(files);
                filesAndDirs.AddRange(dirs);
                // Files and subfolders are sorted together by full path, so pages follow name
                // order. The comparison is text-based, so "10.jpg" sorts before "2.jpg" unless
                // numbers are zero-padded.
                filesAndDirs.Sort();

                foreach (var fd in filesAndDirs)
                    items.AddRange(GetItems(tempFolder, fd));
            }
            else if (System.IO.File.Exists(fileOrFolder))
            {
                //file.
                var ext = System.IO.Path.GetExtension(fileOrFolder).ToLower();

                if (ext == ".zip")
                    items.AddRange(GetZipItems(tempFolder, fileOrFolder));

                if (ext == ".rar")
                    items.AddRange(GetRarItems(tempFolder, fileOrFolder));

                // The root is the image's grandparent folder, or its own folder at a drive root,
                // so the item's text shows "folder/file".
                if (IsImage(fileOrFolder))
                    items.Add(new ImageSourceItem(tempFolder, System.IO.Path.GetDirectoryName(fileOrFolder), System.IO.Path.GetFileName(fileOrFolder), new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(fileOrFolder)).Parent?.FullName ?? System.IO.Path.GetDirectoryName(fileOrFolder)));
            }

            return items.ToArray();
        }

        /// <summary>
        /// Gets the image source items from the specified .zip file.
        /// </summary>
        /// <param name="tempFolder">The temporary folder.</param>
        /// <param name="sourceFile">The source file.</param>
        /// <returns></returns>
        private static ISourceItem[] GetZipItems(string tempFolder, string sourceFile)
        {
            List<ISourceItem> items = new List<ISourceItem>();
            using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(sourceFile))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry zi in zipFile)
                {
                    // IsImage is given only the extension. This works because the extension of
                    // ".jpg" is ".jpg" itself.
                    if (IsImage(System.IO.Path.GetExtension(zi.Name)) && zi.IsFile)
                        items.Add(
                            new ZipSourceItem(tempFolder, System.IO.Path.GetDirectoryName(sourceFile), System.IO.Path.GetFileName(sourceFile), zi.Name));
                }
            }

            // Items are sorted by their text, which is the archive name plus the entry file name
            // without its folder, so entries in different folders sort by file name alone. OrderBy
            // is stable, so ties keep archive order.
            items = items.OrderBy(s => s.ToString()).ToList();

            return items.ToArray();
        }

        /// <summary>
        /// Gets the image source items from the specified .rar file.
        /// </summary>
        /// <param name="tempFolder">The temporary folder.</param>
        /// <param name="sourceFile">The source file.</param>
        /// <returns></returns>
        private static ISourceItem[] GetRarItems(string tempFolder, string sourceFile)
        {
            List<ISourceItem> items = new List<ISourceItem>();

            var rarFile = NUnrar.RarArchive.Open(sourceFile);
            foreach (var rarEntry in rarFile.Entries)
            {
                if (IsImage(System.IO.Path.GetExtension(rarEntry.FilePath)) && !rarEntry.IsDirectory)
                    items.Add(
                        new RarSourceItem(tempFolder, System.IO.Path.GetDirectoryName(sourceFile), System.IO.Path.GetFileName(sourceFile), rarEntry.FilePath));
            }

            // Items are sorted by each item's ToString text, the same as for zip archives.
            items = items.OrderBy(s => s.ToString()).ToList();

            return items.ToArray();
        }

        /// <summary>
        /// Determines whether the specified file is an image.
        /// </summary>
        /// <param name="file">The file to test.</param>
        /// <returns>
        ///   <c>true</c> if the specified file is an image; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsImage(string file)
        {
            // Lowercased first so ".JPG" also matches; only these four extensions count as images.
            var ext = System.IO.Path.GetExtension(file).ToLower();

            return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif";
        }
    }
}
