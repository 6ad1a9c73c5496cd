using System;
using System.Linq;

namespace Otamangle.Interfaces
{
    /// <summary>
    /// Interface definition for comic book source.
    /// </summary>
    public interface ISource
    {
        /// <summary>
        /// Gets the source items for the comic book.
        /// </summary>
        /// <param name="sourceFiles">The source files.</param>
        /// <returns></returns>
        ISourceItem[] GetItems(string[] sourceFiles);

        /// <summary>
        /// Sets the temporary folder for intermediate files.
        /// </summary>
        /// <param name="tempFolder">The temp folder.</param>
        void SetTempFolder(string tempFolder);
    }

    /// <summary>
    /// Interface definition for an item representing a page of a comic book.
    /// </summary>
    public interface ISourceItem : IDisposable
    {
        /// <summary>
        /// Extracts the actual image from the container file, if any.
        /// </summary>
        string GetImage();
    }
}
