/*
 * Describes the basic Kindle screen: 600 by 800 pixels with four grayscale tones.
 */
using System.Drawing.Imaging;
using Otamangle.Interfaces;

namespace Otamangle.Devices
{
	public class Kindle : KindleBase 
	{
		protected override KindleData GetKindleData()
		{
			return new KindleData {Name = "Kindle", Width = 600, Height = 800, GrayscaleTones = 4};
		}
	}
}
