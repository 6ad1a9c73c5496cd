/*
 * Converts a bitmap to the pixel format given at construction and returns the copy as a
 * one-element array.
 */
using System.Drawing;
using System.Drawing.Imaging;
using AForge.Imaging;
using Otamangle.Interfaces;

namespace Otamangle.Filters
{
    public class PixelFormatFilter : IFilter
    {
        private PixelFormat _format;
        public PixelFormatFilter(PixelFormat format)
        {
            this._format = format;
        }

        public Bitmap[] Apply(Bitmap source)
        {
            var result = AForge.Imaging.Image.Clone(source, _format);
            // The input is disposed once copied, so callers must not touch it after Apply.
            source.Dispose();

            return new[] { result };
        }
    }
}
