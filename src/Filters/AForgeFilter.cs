/*
 * Wraps a per-bitmap AForge filter, returning a one-element array; with no filter the input comes
 * back unchanged.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace Otamangle.Filters
{
	public abstract class AForgeFilter : Interfaces.IFilter
	{
		public Bitmap[] Apply(Bitmap source)
		{
			var filter = GetFilter(source);
			if (filter == null)
			{
				return new Bitmap[] {source};
			}

			if (filter is IInPlaceFilter)
			{
				((IInPlaceFilter) GetFilter(source)).ApplyInPlace(source);
				return new Bitmap[] {source};
			}
			else
			{
				// The source is disposed here, so callers must use only the returned bitmap.
				var bmp = GetFilter(source).Apply(source);
				source.Dispose();
				return new Bitmap[] {bmp};
			}
		}

		protected abstract AForge.Imaging.Filters.IFilter GetFilter(Bitmap source);
	}
}
