/*
 * Converts each image to grayscale, returning AForge's shared RMY-weighted filter instance for
 * every source.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace Otamangle.Filters
{
    public class GrayscaleFilter : AForgeFilter
    {
        protected override IFilter GetFilter(Bitmap source)
        {
            return AForge.Imaging.Filters.Grayscale.CommonAlgorithms.RMY;
        }
    }
}
