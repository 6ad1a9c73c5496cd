// Stand-in for AForge.NET's AForge.Imaging.SusanCornersDetector, written from the SUSAN method.
using System;
using System.Collections.Generic;
using System.Drawing;
using AForge.Imaging.Filters;
using static AForge.Imaging.Image;

namespace AForge.Imaging
{
	public class SusanCornersDetector
	{
		// Pixels whose brightness differs from the nucleus by no more than this are counted as like it.
		private const int DifferenceThreshold = 25;
		// A pixel with fewer like pixels than this in its mask (37 pixels) is a corner candidate.
		private const int GeometricalThreshold = 18;
		private const int Radius = 3;

		public List<IntPoint> ProcessImage(Bitmap image)
		{
			int width = image.Width, height = image.Height, channels = Channels(image.PixelFormat);
			var pixels = ReadPixels(image);
			var gray = new byte[width * height];
			for (var i = 0; i < gray.Length; i++)
				gray[i] = channels == 1 ? pixels[i] : Grayscale.CommonAlgorithms.RMY.Gray(pixels, i * channels);

			// The circular mask, radius 3.4.
			var mask = new List<int>();
			for (var dy = -Radius; dy <= Radius; dy++)
			for (var dx = -Radius; dx <= Radius; dx++)
				if (dx * dx + dy * dy <= 11)
					mask.Add(dy * width + dx);

			var response = new int[width * height];
			for (var y = Radius; y < height - Radius; y++)
			for (var x = Radius; x < width - Radius; x++)
			{
				var nucleus = y * width + x;
				var like = 0;
				foreach (var offset in mask)
					if (Math.Abs(gray[nucleus + offset] - gray[nucleus]) <= DifferenceThreshold)
						like++;
				if (like < GeometricalThreshold)
					response[nucleus] = GeometricalThreshold - like;
			}

			// A candidate is kept where no pixel within two of it responds more.
			var corners = new List<IntPoint>();
			for (var y = Radius; y < height - Radius; y++)
			for (var x = Radius; x < width - Radius; x++)
			{
				var r = response[y * width + x];
				if (r == 0)
					continue;
				var isMaximum = true;
				for (var ny = Math.Max(0, y - 2); ny <= Math.Min(height - 1, y + 2) && isMaximum; ny++)
				for (var nx = Math.Max(0, x - 2); nx <= Math.Min(width - 1, x + 2); nx++)
					if (response[ny * width + nx] > r)
						isMaximum = false;
				if (isMaximum)
					corners.Add(new IntPoint(x, y));
			}
			return corners;
		}
	}
}
