/*
 * Plain settable record of a device's name, screen width and height in pixels, and grayscale tone
 * count.
 */
using System;

namespace Otamangle.Devices
{
    public class KindleData
    {
        public String Name { get; set; }
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
        public int GrayscaleTones { get; set; }
    }
}
