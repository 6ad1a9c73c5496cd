using System;
using System.Collections.Generic;
using System.Drawing;

namespace Otamangle.Interfaces
{
    /// <summary>
    /// Interface definition for e-readers supported by Otamangle.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the width of the device screen, in pixels.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the height of the device, in pixels.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Gets the number of grayscale tones supported by the device.
        /// </summary>
        int GrayscaleTones { get; }

        /// <summary>
        /// Sets the destination of the output images.
        /// </summary>
        /// <param name="destination">The destination device.</param>
        void SetDestination(string destination, string book);

        /// <summary>
        /// Writes the specified image to the destination.
        /// </summary>
        /// <param name="image">The image to write.</param>
        string Write(Image image);

        /// <summary>
        /// Writes device control files to the destination.  (Typically, files that are not images themselves but that are required to properly display the comic book pages.)
        /// </summary>
        void WriteControlFiles();

        /// <summary>
        /// Writes log information to the destination.
        /// </summary>
        /// <param name="logLines">The list of lines to write.</param>
        void WriteLog(List<String> logLines);
    }
}
