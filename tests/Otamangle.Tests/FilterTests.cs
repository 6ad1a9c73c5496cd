/*
 * Unit tests of the page filters and the Kindle device on in-memory pages from TestData.Page. Each
 * filter's Apply returns an array of pages: one page here for most filters, several for
 * SplitFilter. The results show a Kindle screen of 600x800 and the Kindle2 device's 16 gray tones.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Otamangle.Devices;
using Otamangle.Filters;
using Xunit;

namespace Otamangle.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Shared by the tests in this class. The last test changes its destination.
        /// </summary>
        private static readonly Kindle Kindle = new Kindle();

        [Fact]
        public void ResizeFitsWideAndTallPagesInTheScreenKeepingTheirAspect()
        {
            // 1200x400 is limited by width, 600 / 1200 = 0.5, so 600x200. 100x400 is limited by
            // height, 800 / 400 = 2, so 200x800.
            Assert.Equal(new Size(600, 200), new ResizeFilter(Kindle).Apply(TestData.Page(1200, 400))[0].Size);
            Assert.Equal(new Size(200, 800), new ResizeFilter(Kindle).Apply(TestData.Page(100, 400))[0].Size);
        }

        [Fact]
        public void RotateTurnsOnlyLandscapePages()
        {
            Assert.Equal(new Size(200, 300), new RotateFilter().Apply(TestData.Page(300, 200))[0].Size);

            var portrait = TestData.Page(200, 300);
            // A portrait page is returned as the same object, not a copy.
            Assert.Same(portrait, new RotateFilter().Apply(portrait)[0]);
        }

        [Fact]
        public void SplitCutsALandscapePageIntoPiecesRightPieceFirst()
        {
            // A 250x100 page, black over its right third from x = 166.
            var pieces = new SplitFilter(Kindle).Apply(TestData.Page(250, 100, new Rectangle(166, 0, 84, 100)));

            // Three pieces of 250 / 3 = 83 pixels each. The first is the right piece and black,
            // the last the left piece and white.
            Assert.Equal(3, pieces.Length);
            Assert.All(pieces, p => Assert.Equal(new Size(83, 100), p.Size));
            Assert.Equal(Color.Black.ToArgb(), pieces[0].GetPixel(40, 50).ToArgb());
            Assert.Equal(Color.White.ToArgb(), pieces[2].GetPixel(40, 50).ToArgb());
        }

        [Fact]
        public void BorderRemoveCropsToTheDrawingAndLeavesABlankPage()
        {
            // A black box of 50x40 at (20, 10) on white. The crop may miss a pixel or two, but its
            // corners are black.
            var cropped = new BorderRemoveFilter().Apply(TestData.Page(100, 80, new Rectangle(20, 10, 50, 40)))[0];

            Assert.InRange(cropped.Width, 48, 50);
            Assert.InRange(cropped.Height, 38, 40);
            Assert.Equal(Color.Black.ToArgb(), cropped.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), cropped.GetPixel(cropped.Width - 1, cropped.Height - 1).ToArgb());

            var blank = TestData.Page(100, 80);
            // A page with no drawing is returned unchanged as the same object.
            Assert.Same(blank, new BorderRemoveFilter().Apply(blank)[0]);
        }

        [Fact]
        public void ColorReduceLeavesOnlyTheDeviceTones()
        {
            var page = TestData.Page(256, 1);
            for (var x = 0; x < 256; x++)
                page.SetPixel(x, 0, Color.FromArgb(x, x, x));

            var reduced = new ColorReduceFilter(new Kindle2()).Apply(page)[0];

            var tones = Enumerable.Range(0, 256).Select(x => (int)reduced.GetPixel(x, 0).R).Distinct();
            // 256 gray levels become 16 tones, 0, 16, ... 240, each the bottom of a step of 16.
            Assert.Equal(Enumerable.Range(0, 16).Select(t => t * 16), tones);
        }

        [Fact]
        public void KindleNumbersThePagesOfEachBookFromZeroInItsOwnFolder()
        {
            var destination = TestData.NewFolder();
            var names = new List<string>();
            foreach (var book in new[] { "A", "B" })
            {
                // Each SetDestination restarts page numbers at 00000 and writes into a folder
                // named after the book.
                Kindle.SetDestination(destination, book);
                names.Add(Kindle.Write(TestData.Page(2, 2)));
                names.Add(Kindle.Write(TestData.Page(2, 2)));
                Kindle.WriteControlFiles();
                Kindle.WriteLog(new List<string> { "x.png->00000.png" });
            }

            Assert.Equal(new[] { "00000.png", "00001.png", "00000.png", "00001.png" }, names);
            // Control files and the log are named after the book, with only B's folder checked.
            Assert.Equal(new[] { "00000.png", "00001.png", "B.log", "B.manga", "B.manga_save" },
                Directory.GetFiles(Path.Combine(destination, "B")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal("LAST=/mnt/us/pictures/B/00000.png", File.ReadAllText(Path.Combine(destination, "B", "B.manga_save")));
        }
    }
}
