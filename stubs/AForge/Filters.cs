// Stand-in for AForge.NET's AForge.Imaging.Filters: the filters Otamangle uses, on 8bpp gray and 24bpp RGB images.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using static AForge.Imaging.Image;

namespace AForge.Imaging.Filters
{
	public interface IFilter
	{
		// A new image; the source is left as it is.
		Bitmap Apply(Bitmap image);
	}

	public interface IInPlaceFilter
	{
		void ApplyInPlace(Bitmap image);
	}

	// 24bpp RGB in, 8bpp gray out: each pixel the weighted sum of its red, green and blue.
	public class Grayscale : IFilter
	{
		public static class CommonAlgorithms
		{
			public static readonly Grayscale RMY = new Grayscale(0.5, 0.419, 0.081);
		}

		private readonly double _red;
		private readonly double _green;
		private readonly double _blue;

		public Grayscale(double red, double green, double blue)
		{
			_red = red;
			_green = green;
			_blue = blue;
		}

		public Bitmap Apply(Bitmap image)
		{
			var channels = Channels(image.PixelFormat);
			var source = ReadPixels(image);
			var gray = new byte[image.Width * image.Height];
			for (var i = 0; i < gray.Length; i++)
				gray[i] = Gray(source, i * channels);
			return CreateBitmap(image.Width, image.Height, PixelFormat.Format8bppIndexed, gray);
		}

		// The gray of the BGR pixel at that offset.
		internal byte Gray(byte[] pixels, int offset)
		{
			return (byte) Math.Min(255, Math.Round(_red * pixels[offset + 2] + _green * pixels[offset + 1] + _blue * pixels[offset]));
		}
	}

	// Turns the image counter-clockwise by the angle in degrees; the result holds all of it, the corners left black.
	public class RotateBicubic : IFilter
	{
		private readonly double _angle;

		public RotateBicubic(double angle)
		{
			_angle = angle;
		}

		public Bitmap Apply(Bitmap image)
		{
			var radians = _angle * Math.PI / 180;
			var cos = Math.Round(Math.Cos(radians), 10);
			var sin = Math.Round(Math.Sin(radians), 10);
			int width = image.Width, height = image.Height, channels = Channels(image.PixelFormat);
			var newWidth = (int) Math.Ceiling(width * Math.Abs(cos) + height * Math.Abs(sin));
			var newHeight = (int) Math.Ceiling(width * Math.Abs(sin) + height * Math.Abs(cos));

			var source = ReadPixels(image);
			var result = new byte[newWidth * newHeight * channels];
			double cx = (width - 1) / 2.0, cy = (height - 1) / 2.0;
			double newCx = (newWidth - 1) / 2.0, newCy = (newHeight - 1) / 2.0;
			for (var y = 0; y < newHeight; y++)
			for (var x = 0; x < newWidth; x++)
			{
				double dx = x - newCx, dy = y - newCy;
				var sx = cx + dx * cos - dy * sin;
				var sy = cy + dx * sin + dy * cos;
				if (sx >= -0.5 && sx <= width - 0.5 && sy >= -0.5 && sy <= height - 0.5)
					Bicubic.Sample(source, width, height, channels, sx, sy, result, (y * newWidth + x) * channels);
			}
			return CreateBitmap(newWidth, newHeight, image.PixelFormat, result);
		}
	}

	public class ResizeBicubic : IFilter
	{
		private readonly int _width;
		private readonly int _height;

		public ResizeBicubic(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public Bitmap Apply(Bitmap image)
		{
			var channels = Channels(image.PixelFormat);
			var source = ReadPixels(image);
			var result = new byte[_width * _height * channels];
			double xScale = (double) image.Width / _width, yScale = (double) image.Height / _height;
			for (var y = 0; y < _height; y++)
			for (var x = 0; x < _width; x++)
				Bicubic.Sample(source, image.Width, image.Height, channels, (x + 0.5) * xScale - 0.5, (y + 0.5) * yScale - 0.5, result, (y * _width + x) * channels);
			return CreateBitmap(_width, _height, image.PixelFormat, result);
		}
	}

	internal static class Bicubic
	{
		private static double Kernel(double x)
		{
			x = Math.Abs(x);
			if (x <= 1)
				return (1.5 * x - 2.5) * x * x + 1;
			if (x < 2)
				return ((-0.5 * x + 2.5) * x - 4) * x + 2;
			return 0;
		}

		// Writes the value of each channel at (x, y) to the target at that offset; pixels past the edges repeat the edge.
		internal static void Sample(byte[] source, int width, int height, int channels, double x, double y, byte[] target, int offset)
		{
			int ix = (int) Math.Floor(x), iy = (int) Math.Floor(y);
			var sums = new double[channels];
			for (var m = -1; m <= 2; m++)
			{
				var row = Math.Min(height - 1, Math.Max(0, iy + m));
				var wy = Kernel(iy + m - y);
				for (var n = -1; n <= 2; n++)
				{
					var col = Math.Min(width - 1, Math.Max(0, ix + n));
					var w = wy * Kernel(ix + n - x);
					for (var c = 0; c < channels; c++)
						sums[c] += w * source[(row * width + col) * channels + c];
				}
			}
			for (var c = 0; c < channels; c++)
				target[offset + c] = (byte) Math.Max(0, Math.Min(255, Math.Round(sums[c])));
		}
	}

	// The part of the image inside the rectangle.
	public class Crop : IFilter
	{
		private readonly Rectangle _rectangle;

		public Crop(Rectangle rectangle)
		{
			_rectangle = rectangle;
		}

		public Bitmap Apply(Bitmap image)
		{
			var rect = Rectangle.Intersect(_rectangle, new Rectangle(0, 0, image.Width, image.Height));
			var channels = Channels(image.PixelFormat);
			var source = ReadPixels(image);
			var result = new byte[rect.Width * rect.Height * channels];
			for (var y = 0; y < rect.Height; y++)
				Buffer.BlockCopy(source, ((rect.Y + y) * image.Width + rect.X) * channels, result, y * rect.Width * channels, rect.Width * channels);
			return CreateBitmap(rect.Width, rect.Height, image.PixelFormat, result);
		}
	}

	// Each value falls to the bottom of its interval, so 256 / interval levels remain.
	public class SimplePosterization : IFilter, IInPlaceFilter
	{
		public byte PosterizationInterval { get; set; } = 64;

		public Bitmap Apply(Bitmap image)
		{
			var result = CreateBitmap(image.Width, image.Height, image.PixelFormat, ReadPixels(image));
			ApplyInPlace(result);
			return result;
		}

		public void ApplyInPlace(Bitmap image)
		{
			var pixels = ReadPixels(image);
			for (var i = 0; i < pixels.Length; i++)
				pixels[i] = (byte) (pixels[i] - pixels[i] % PosterizationInterval);
			WritePixels(image, pixels);
		}
	}
}
