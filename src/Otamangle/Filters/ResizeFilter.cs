/*
 * Builds a bicubic resize that scales a page to fit inside the device screen while keeping the
 * page's aspect ratio.
 */
using System;
using Otamangle.Interfaces;
using AForge.Imaging.Filters;
using System.Drawing;
using AForge.Imaging;

namespace Otamangle.Filters
{
    public class ResizeFilter : AForgeFilter
    {
        private IDevice _device;

        public ResizeFilter(IDevice device)
        {
            _device = device;
        }

        protected override AForge.Imaging.Filters.IFilter GetFilter(Bitmap source)
        {
            double sourceRatio = (double)source.Width / source.Height;
            double deviceRatio = (double)_device.Width / _device.Height;
            
            double width;
            double height;

            // A page relatively wider than the screen is limited by width, and any other page by
            // height; e.g. a 1000x500 page (ratio 2) on an 824x1200 screen (ratio about 0.69)
            // becomes 824 wide and 412 high.
            if (sourceRatio > deviceRatio)
            {
                width = _device.Width;
                height = width / sourceRatio;
            }
            else
            {
                height = _device.Height;
                width = height * sourceRatio;
            }

            // Rounding before the int cast keeps, say, 411.9 from being truncated to 411.
            width = Math.Round(width);
            height = Math.Round(height);

            return new ResizeBicubic((int)width, (int)height);  //slower, but nicer.
        }
    }
}
