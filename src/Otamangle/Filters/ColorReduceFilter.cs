/*
 * Posterizes an image down to the gray tone count of the device passed to the constructor.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace Otamangle.Filters
{
    public class ColorReduceFilter : AForgeFilter
    {
        private Interfaces.IDevice _device;
        public ColorReduceFilter(Interfaces.IDevice device)
        {
            _device = device;
        }

        protected override IFilter GetFilter(Bitmap source)
        {
            // The interval is 256 divided by the tone count, so 16 tones gives bands 16 levels
            // wide; a count of zero throws on the division.
            return new SimplePosterization { PosterizationInterval = (byte)(256 / _device.GrayscaleTones) };
        }
    }
}
