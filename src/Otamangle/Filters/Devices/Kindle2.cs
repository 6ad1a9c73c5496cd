/*
 * Supplies a 600 by 800 screen with 16 gray tones as data for the shared Kindle base class.
 */
namespace Otamangle.Devices
{
    public class Kindle2 : KindleBase
    {
        protected override KindleData GetKindleData()
        {
            return new KindleData
            {
                Name = "Kindle 2/3",
                Width = 600,
                Height = 800,
                GrayscaleTones = 16
            };
        }
    }
}
