// Stand-in for AForge.NET's AForge.Imaging.Image, with the pixel copying the other stand-in filters share.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
	public static class Image
	{
		// The picture is read from memory, so the file is not kept open.
		public static Bitmap FromFile(string fileName)
		{
			return new Bitmap(new MemoryStream(File.ReadAllBytes(fileName)));
		}

		public static Bitmap Clone(Bitmap source, PixelFormat format)
		{
			var result = new Bitmap(source.Width, source.Height, format);
			using (var g = Graphics.FromImage(result))
			{
				g.DrawImage(source, 0, 0, source.Width, source.Height);
			}
			return result;
		}

		// Bytes per pixel: 1 for 8bpp gray, 3 for 24bpp RGB.
		internal static int Channels(PixelFormat format)
		{
			return System.Drawing.Image.GetPixelFormatSize(format) / 8;
		}

		// The pixels, row after row with no padding.
		internal static byte[] ReadPixels(Bitmap bitmap)
		{
			var row = bitmap.Width * Channels(bitmap.PixelFormat);
			var pixels = new byte[row * bitmap.Height];
			var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			for (var y = 0; y < bitmap.Height; y++)
				Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * row, row);
			bitmap.UnlockBits(data);
			return pixels;
		}

		internal static void WritePixels(Bitmap bitmap, byte[] pixels)
		{
			var row = bitmap.Width * Channels(bitmap.PixelFormat);
			var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
			for (var y = 0; y < bitmap.Height; y++)
				Marshal.Copy(pixels, y * row, data.Scan0 + y * data.Stride, row);
			bitmap.UnlockBits(data);
		}

		// A new bitmap holding the pixels; an 8bpp one gets a gray palette.
		internal static Bitmap CreateBitmap(int width, int height, PixelFormat format, byte[] pixels)
		{
			var bitmap = new Bitmap(width, height, format);
			if (format == PixelFormat.Format8bppIndexed)
			{
				var palette = bitmap.Palette;
				for (var i = 0; i < 256; i++)
					palette.Entries[i] = Color.FromArgb(i, i, i);
				bitmap.Palette = palette;
			}
			WritePixels(bitmap, pixels);
			return bitmap;
		}
	}
}
