using System.Linq;
using System.Drawing;

namespace Otamangle.Interfaces
{
    /// <summary>
    /// Interface definition for an image filter.  Takes in an image and returns a derivative image.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Applies the filter to the specified image.
        /// </summary>
        /// <param name="source">The source image for the filter to work on.</param>
        /// <returns>The image resulting from applying the filter.</returns>
        Bitmap[] Apply(Bitmap source);
    }
}
