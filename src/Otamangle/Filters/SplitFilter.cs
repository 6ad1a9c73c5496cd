/*
 * Cuts pages wider than they are tall into vertical strips, one for each started unit of aspect
 * ratio, and returns them in reverse order so the rightmost strip comes first. Pages no wider than
 * they are tall come back as they are. When a page is split, the source bitmap is disposed.
 */
using System;
using System.Linq;
using Otamangle.Interfaces;
using System.Drawing;
using System.Drawing.Imaging;

namespace Otamangle.Filters
{
    public class SplitFilter : IFilter
    {
        private IDevice _device;

        public SplitFilter(IDevice device)
        {
            _device = device;

        }

        #region IFilter Members

        public Bitmap[] Apply(Bitmap source)
        {
            double sourceRatio = (double)source.Width / source.Height;
            if (sourceRatio > 1)
            {
                //widescreen.  split into pieces.
                int pieces = (int)Math.Ceiling(sourceRatio);
                // Integer division drops leftover columns: a 1000x400 page has ratio 2.5, giving
                // three pieces of 333 pixels each, so the last column is not copied.
                int width = source.Width / pieces;

                Bitmap[] bitmaps = new Bitmap[pieces];

                for (int i = 0; i < pieces; i++)
                {
                    bitmaps[i] = new Bitmap(width, source.Height, PixelFormat.Format24bppRgb);

                    using (Graphics g = Graphics.FromImage(bitmaps[i]))
                    {
                        g.DrawImage(source,
                            new Rectangle(0, 0, width, source.Height),
                            new Rectangle(width * i, 0, width, source.Height), GraphicsUnit.Pixel);
                    }
                }

                bitmaps = bitmaps.Reverse().ToArray();

                source.Dispose();
                return bitmaps;
            }

            return new Bitmap[] { source };

        }

        #endregion IFilter Members
    }
}
