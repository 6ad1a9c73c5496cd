/*
 * Turns landscape pages upright: 1200x800 (ratio 1.5) rotates 90 degrees, while square or portrait
 * pages pass through unfiltered.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace Otamangle.Filters
{
	public class RotateFilter : AForgeFilter
	{
		protected override IFilter GetFilter(Bitmap source)
		{
			var width = source.Width;
			var height = source.Height;

			var ratio = ((double) width)/height;

			if (ratio > 1)
			{
				return new RotateBicubic(90);
			}

			return null;
		}
	}
}
