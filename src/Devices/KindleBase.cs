/*
 * Writes converted pages and Kindle reader files into a per-book folder, taking screen size and
 * tone count from each subclass's KindleData. SetDestination must come first: it picks the folder
 * and resets the page counter that Write advances, and the control and log files reuse the same
 * book name.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using Otamangle.Interfaces;
using System.Drawing;
using System.Drawing.Imaging;

namespace Otamangle.Devices
{
	public abstract class KindleBase : IDevice
	{
		private string _bookname = string.Empty;
		private string _destination = string.Empty;
		/// <summary>
		/// Next page number; SetDestination resets it to zero.
		/// </summary>
		private int _count;

		protected abstract KindleData GetKindleData();

		public string Name
		{
			get { return GetKindleData().Name; }
		}

		public int Width
		{
			get { return GetKindleData().Width; }
		}

		public int Height
		{
			get { return GetKindleData().Height; }
		}

		public int GrayscaleTones
		{
			get { return GetKindleData().GrayscaleTones; }
		}

		public void SetDestination(string destination, string bookname)
		{
			_destination = Path.Combine(destination, bookname);
			_bookname = bookname;
			_count = 0;
		}

		public string Write(Image image)
		{
			if (!Directory.Exists(_destination))
			{
				Directory.CreateDirectory(_destination);
			}

			// Pages are numbered in call order with five-digit padding, so the third image becomes
			// 00002.png; only that file name is returned.
			var file = Path.Combine(_destination, _count.ToString("D5") + ".png");
			image.Save(file, ImageFormat.Png);
			_count++;
			return Path.GetFileName(file);
		}

		public void WriteControlFiles()
		{
			if (!Directory.Exists(_destination))
			{
				Directory.CreateDirectory(_destination);
			}

			var emptyBytes = new byte[] {0x00};
			// The save file points the reader at the book's first page, e.g. bookname Vol1 gives
			// LAST=/mnt/us/pictures/Vol1/00000.png.
			var lastBytes = System.Text.Encoding.ASCII.GetBytes("LAST=/mnt/us/pictures/" + _bookname + "/00000.png");

			var emptyFilePath = Path.Combine(_destination, _bookname + ".manga");
			var lastFilePath = Path.Combine(_destination, _bookname + ".manga_save");

			File.WriteAllBytes(emptyFilePath, emptyBytes);
			File.WriteAllBytes(lastFilePath, lastBytes);
		}

		public void WriteLog(List<string> logLines)
		{
			if (!Directory.Exists(_destination))
			{
				Directory.CreateDirectory(_destination);
			}

			var logFilePath = Path.Combine(_destination, _bookname + ".log");

			File.WriteAllLines(logFilePath, logLines);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
