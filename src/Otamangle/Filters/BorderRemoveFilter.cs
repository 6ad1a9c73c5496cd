/*
 * Crops an image to the bounding box of the corners that a SUSAN corner detector finds, dropping
 * everything outside them as border. With no corners the source comes back untouched. Otherwise
 * the source bitmap is disposed and only the cropped copy is returned, so callers must not use the
 * source after Apply.
 */
using System.Collections.Generic;
using System.Linq;
using Otamangle.Interfaces;
using System.Drawing;
using AForge.Imaging.Filters;
using AForge;
using AForge.Imaging;

namespace Otamangle.Filters
{
    public class BorderRemoveFilter : Interfaces.IFilter
    {
        #region IFilter Members

        public Bitmap[] Apply(Bitmap source)
        {
            var cornerDetector = new SusanCornersDetector();

            List<IntPoint> corners = cornerDetector.ProcessImage(source);

            if (corners.Count == 0)
            {
                return new Bitmap[] { source };
            }

            var xMin = corners.Min(p => p.X);
            var xMax = corners.Max(p => p.X);
            var yMin = corners.Min(p => p.Y);
            var yMax = corners.Max(p => p.Y);

            var rect = new Rectangle(xMin, yMin, xMax - xMin, yMax - yMin);

            Bitmap newSource = new Crop(rect).Apply(source);
            source.Dispose();

            return new Bitmap[] { newSource };
        }

        #endregion
    }
}
