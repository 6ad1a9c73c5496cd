/*
 * Supplies the Kindle DX screen, 824 by 1200 pixels with four grayscale tones, through the
 * GetKindleData override.
 */
namespace Otamangle.Devices
{
    public class KindleDX : KindleBase
    {
        protected override KindleData GetKindleData()
        {
            return new KindleData() { Name = "Kindle DX", Width = 824, Height = 1200, GrayscaleTones = 4 };
        }
    }
}
