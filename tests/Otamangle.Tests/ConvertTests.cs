/*
 * Tests the Convert tab: choosing a destination, writing books as a device's files, and the
 * messages shown when input is missing or unreadable. CreateTwoPageBook makes a book of a portrait
 * page and a landscape page. Convert clicks Run, then pumps the message loop until the books list
 * is empty and the tabs are enabled again, which the tests take as the end of the run. Output
 * pages are read through a memory stream, so the files are not kept open.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Otamangle.Tests
{
    public class ConvertTests
    {
        // A book of a portrait page with a white margin and a landscape page, on the Convert tab.
        private static void CreateTwoPageBook(MainForm form, string name)
        {
            var folder = Path.Combine(TestData.NewFolder(), "pages");
            Directory.CreateDirectory(folder);
            // 300x400 with a black box of 240x320 at (30, 40), leaving a white margin of 30 pixels
            // left and right and 40 pixels top and bottom.
            File.WriteAllBytes(Path.Combine(folder, "1.png"), TestData.Png(300, 400, new Rectangle(30, 40, 240, 320)));
            // 300x200 and black all over, so it has no margin to remove.
            File.WriteAllBytes(Path.Combine(folder, "2.png"), TestData.Png(300, 200, new Rectangle(0, 0, 300, 200)));
            form.CreateBook(name, folder);
        }

        private static void Convert(MainForm form)
        {
            form.Find<Button>("cmdRun").PerformClick();
            // Both conditions are needed: the list empties as books are done, and the tabs stay
            // disabled until the run has finished.
            Ui.PumpUntil(() => form.Find<ListBox>("lstBooks").Items.Count == 0 && form.Find<TabControl>("tabContainer").Enabled);
        }

        private static Bitmap Load(string file)
        {
            return new Bitmap(new MemoryStream(File.ReadAllBytes(file)));
        }

        [Fact]
        public void BrowseFillsTheDestinationWithTheChosenFolder()
        {
            // The folder dialog finds folders under the home folder.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Ui.Run(form =>
            {
                form.Find<TabControl>("tabContainer").SelectedIndex = 1;

                // Armed before the click that opens the dialog. Wait blocks until the folder has
                // been chosen.
                var choice = Ui.ChooseInNextFolderDialog(folder);
                form.Find<Button>("cmdDestination").PerformClick();
                choice.Wait();

                Assert.Equal(folder, form.Find<TextBox>("txtDestination").Text);
            });
        }

        [Fact]
        public void ConvertWritesTheBookForTheDevice()
        {
            var destination = TestData.NewFolder();
            Ui.Run(form =>
            {
                CreateTwoPageBook(form, "Volume 1");
                form.Find<TextBox>("txtDestination").Text = destination;

                Convert(form);

                // Each book gets its own folder named after it inside the destination.
                var book = Path.Combine(destination, "Volume 1");
                Assert.Equal(new[] { "00000.png", "00001.png", "Volume 1.log", "Volume 1.manga", "Volume 1.manga_save" },
                    Directory.GetFiles(book).Select(Path.GetFileName).OrderBy(f => f));
                using (var portrait = Load(Path.Combine(book, "00000.png")))
                using (var landscape = Load(Path.Combine(book, "00001.png")))
                {
                    // Default device with default options. Border removal crops the portrait page
                    // to about 240x320, and fitting to height 800 makes it 600 wide. The range
                    // allows a crop a pixel or two off.
                    Assert.Equal(800, portrait.Height);
                    Assert.InRange(portrait.Width, 590, 600);
                    // The landscape page is turned to 200x300, then fitted to height 800: 200 *
                    // 800 / 300 = 533.3, giving 533.
                    Assert.Equal(new Size(533, 800), landscape.Size);
                    Assert.Equal(PixelFormat.Format8bppIndexed, portrait.PixelFormat);
                    // Gray output is 8bpp indexed. The corner is black because the white margin
                    // was cropped away.
                    Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), portrait.GetPixel(0, 0).ToArgb());
                }
                // The .manga file holds a single zero byte, and .manga_save points at the first
                // page under /mnt/us/pictures/ and the book's folder.
                Assert.Equal(new byte[] { 0 }, File.ReadAllBytes(Path.Combine(book, "Volume 1.manga")));
                Assert.Equal("LAST=/mnt/us/pictures/Volume 1/00000.png", File.ReadAllText(Path.Combine(book, "Volume 1.manga_save")));
                // The log maps each source page, shown as parent folder and file name, to its
                // output name, in page order.
                Assert.Equal(new[] { "pages/1.png->00000.png", "pages/2.png->00001.png" }, File.ReadAllLines(Path.Combine(book, "Volume 1.log")));
                Assert.Equal(100, form.Find<ProgressBar>("progRunning").Value);
                // The Temp folder under the program's base folder is left empty after the run.
                Assert.Empty(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp")));
            });
        }

        [Fact]
        public void ConvertUsesTheChosenDeviceAndOptions()
        {
            var destination = TestData.NewFolder();
            Ui.Run(form =>
            {
                // Index 2 is Kindle DX. With gray, border removal and colour reduction off and
                // radNoChange chosen, pages are only resized.
                form.Find<ComboBox>("cmbDevices").SelectedIndex = 2;
                form.Find<CheckBox>("chkGrayscale").Checked = false;
                form.Find<CheckBox>("chkBorderRemove").Checked = false;
                form.Find<CheckBox>("chkReduce").Checked = false;
                form.Find<RadioButton>("radNoChange").Checked = true;
                CreateTwoPageBook(form, "Volume 1");
                form.Find<TextBox>("txtDestination").Text = destination;

                Convert(form);

                using (var portrait = Load(Path.Combine(destination, "Volume 1", "00000.png")))
                using (var landscape = Load(Path.Combine(destination, "Volume 1", "00001.png")))
                {
                    // Both pages are fitted to 824 wide. The portrait page becomes 824 * 400 / 300
                    // = 1098.7, giving 1099, and the landscape page 824 * 200 / 300 = 549.3,
                    // giving 549. It stays landscape and 24bpp, and the kept margin leaves the
                    // corner white.
                    Assert.Equal(new Size(824, 1099), portrait.Size);
                    Assert.Equal(new Size(824, 549), landscape.Size);
                    Assert.Equal(PixelFormat.Format24bppRgb, portrait.PixelFormat);
                    Assert.Equal(Color.White.ToArgb(), portrait.GetPixel(0, 0).ToArgb());
                }
            });
        }

        [Fact]
        public void ConvertWithoutDestinationOrBooksOrReadablePagesShowsWhy()
        {
            Ui.Run(form =>
            {
                var tabs = form.Find<TabControl>("tabContainer");
                tabs.SelectedIndex = 1;
                // Each check arms a box, clicks Run, then waits until the box has closed and the
                // tabs are enabled again.
                var message = Ui.CloseNextMessageBox();
                form.Find<Button>("cmdRun").PerformClick();
                Ui.PumpUntil(() => message.IsCompleted && tabs.Enabled);
                Assert.Equal("Please specify the destination folder for the converted images", message.Result);

                form.Find<TextBox>("txtDestination").Text = TestData.NewFolder();
                message = Ui.CloseNextMessageBox();
                form.Find<Button>("cmdRun").PerformClick();
                Ui.PumpUntil(() => message.IsCompleted && tabs.Enabled);
                // A destination is set but no book exists yet.
                Assert.Equal("Please create at least one book", message.Result);

                var folder = TestData.NewFolder();
                // The file has a picture's extension, so it becomes a page, but it cannot be
                // loaded, which makes the run fail.
                File.WriteAllText(Path.Combine(folder, "broken.png"), "not a picture");
                form.CreateBook("Volume 1", folder);
                message = Ui.CloseNextMessageBox();
                Convert(form);
                // Convert waits only for the list and tabs, so this also waits for the error box
                // to have closed.
                Ui.PumpUntil(() => message.IsCompleted);
                Assert.StartsWith("Processing Error: ", message.Result);
            });
        }
    }
}
