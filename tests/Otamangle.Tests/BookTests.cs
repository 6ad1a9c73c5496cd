/*
 * Tests how pages are gathered and books are made. They cover dropping files onto the form,
 * Source.GetItems walking a folder tree that holds zip and RAR archives, archive items extracting
 * one entry to a temp folder, and the buttons that create and clear books. Each test builds its
 * own tree with PageTree in a fresh temp folder, so tests share no files. UI tests run inside
 * Ui.Run on the main form. A message box is answered by arming Ui.CloseNextMessageBox before the
 * click that shows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Otamangle.Interfaces;
using Otamangle.Model;
using Xunit;

namespace Otamangle.Tests
{
    public class BookTests
    {
        // folder/a.png, folder/b.JPG, folder/c.txt, folder/d.zip, folder/e.rar, folder/sub/f.jpeg
        private static string PageTree()
        {
            // The tree sits one level down in a new temp folder, so page texts begin with
            // "folder/" and not with the temp folder's own name.
            var folder = Path.Combine(TestData.NewFolder(), "folder");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllBytes(Path.Combine(folder, "a.png"), TestData.Png(2, 2));
            File.WriteAllBytes(Path.Combine(folder, "b.JPG"), TestData.Png(2, 2));
            File.WriteAllText(Path.Combine(folder, "c.txt"), "not a page");
            // The inner folder entry and its image come after z2.png in the archive, yet the
            // listings expect inner/z1 before z2. The non-image notes.txt must be left out.
            TestData.Zip(Path.Combine(folder, "d.zip"), ("z2.png", new byte[] { 2 }), ("inner/", null), ("inner/z1.gif", new byte[] { 1 }), ("notes.txt", new byte[] { 0 }));
            TestData.Rar(Path.Combine(folder, "e.rar"), ("r2.jpg", new byte[] { 2 }), ("inner/", null), ("inner/r1.png", new byte[] { 1 }), ("notes.txt", new byte[] { 0 }));
            File.WriteAllBytes(Path.Combine(folder, "sub", "f.jpeg"), TestData.Png(2, 2));
            return folder;
        }

        [Fact]
        public void DroppingFilesFoldersAndArchivesAddsTheirPages()
        {
            var folder = PageTree();
            Ui.Run(form =>
            {
                // Drops a subfolder, an archive, one image and a text file. The text file yields
                // no page, and the list does not follow the drop order.
                var drop = form.Drop(Path.Combine(folder, "sub"), Path.Combine(folder, "d.zip"), Path.Combine(folder, "a.png"), Path.Combine(folder, "c.txt"));

                Assert.Equal(DragDropEffects.All, drop.Effect);
                // A page shows its parent's name and its file name. For an archive entry, the
                // parent is the archive file, not the folder inside it, so inner/z1.gif shows as
                // "d.zip/z1.gif".
                Assert.Equal(new[] { "folder/a.png", "d.zip/z1.gif", "d.zip/z2.png", "sub/f.jpeg" }, form.Find<ListBox>("lstDragTarget").Texts());

                // A page in the root folder, and one in a folder just below it.
                var name = Guid.NewGuid().ToString("N") + ".png";
                // These are rooted Unix paths, so this part only passes where "/" and "/tmp" can
                // be written.
                var pages = new[] { "/" + name, "/tmp/" + name };
                try
                {
                    foreach (var page in pages)
                        File.WriteAllBytes(page, TestData.Png(2, 2));
                    // Clearing first leaves only the two new pages in the list.
                    form.Find<Button>("cmdClearFiles").PerformClick();
                    form.Drop(pages);
                    // The file in the root has a parent with no name, so it shows as "/" plus the
                    // name. The file in /tmp shows as "tmp/" plus the name.
                    Assert.Equal(new[] { "/" + name, "tmp/" + name }, form.Find<ListBox>("lstDragTarget").Texts());
                }
                finally
                {
                    // The pages lie outside the temp test folders, so they are deleted even when
                    // an assert fails.
                    foreach (var page in pages)
                        File.Delete(page);
                }
            });
        }

        [Fact]
        public void SourceWalksTheFolderTreeInOrderAndKeepsOnlyImages()
        {
            // The first argument is the folder where archive entries are extracted, the second the
            // tree to walk. b.JPG is kept, so the image check ignores the case of the extension.
            // Folder entries and text files give no items.
            var items = Source.GetItems(TestData.NewFolder(), PageTree());

            Assert.Equal(new[] { "folder/a.png", "folder/b.JPG", "d.zip/z1.gif", "d.zip/z2.png", "e.rar/r1.png", "e.rar/r2.jpg", "sub/f.jpeg" }, items.Select(i => i.ToString()));
        }

        [Fact]
        public void ArchiveItemsExtractTheirEntryAndDisposeRemovesIt()
        {
            var folder = PageTree();
            var temp = TestData.NewFolder();
            foreach (var archive in new[] { "d.zip", "e.rar" })
            {
                // Item 0 is inner/z1 in both archives, the entry whose bytes are { 1 }.
                ISourceItem item = Source.GetItems(temp, Path.Combine(folder, archive))[0];

                // GetImage writes the entry's bytes to a file in the extraction folder given to
                // GetItems and returns that file's path.
                var file = item.GetImage();
                Assert.Equal(temp, Path.GetDirectoryName(file));
                Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(file));

                // Dispose deletes the extracted file, so each archive item cleans up its own copy.
                item.Dispose();
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void CreatingABookMovesThePagesToTheBooksList()
        {
            var folder = PageTree();
            Ui.Run(form =>
            {
                var name = form.Find<TextBox>("txtBookName");
                var pages = form.Find<ListBox>("lstDragTarget");
                form.Drop(Path.Combine(folder, "sub"));
                name.Text = "Volume 1";

                form.Find<Button>("cmdBookCreate").PerformClick();

                // A created book is listed as its name and page count. Creating it empties both
                // the name box and the page list.
                Assert.Equal(new[] { "Volume 1 (1 pages)" }, form.Find<ListBox>("lstBooks").Texts());
                Assert.Equal("", name.Text);
                Assert.Empty(pages.Items);

                // The page list still takes drops after a book is made, and Clear still empties
                // it.
                form.Drop(Path.Combine(folder, "a.png"));
                form.Find<Button>("cmdClearFiles").PerformClick();
                Assert.Empty(pages.Items);
            });
        }

        [Fact]
        public void CreatingABookWithoutANameOrPagesShowsWhyAndCreatesNothing()
        {
            var folder = PageTree();
            Ui.Run(form =>
            {
                var create = form.Find<Button>("cmdBookCreate");
                var books = form.Find<ListBox>("lstBooks");
                form.Drop(Path.Combine(folder, "a.png"));

                // Armed before the click. Its Result holds the text of the box it closed.
                var message = Ui.CloseNextMessageBox();
                create.PerformClick();
                Assert.Equal("Please enter the book name", message.Result);

                // The pages are cleared and a name is set, so the second attempt fails only for
                // want of pages.
                form.Find<Button>("cmdClearFiles").PerformClick();
                form.Find<TextBox>("txtBookName").Text = "Volume 1";
                message = Ui.CloseNextMessageBox();
                create.PerformClick();
                Assert.Equal("Please add at least one image to the book", message.Result);

                Assert.Empty(books.Items);
            });
        }

        [Fact]
        public void ClearEmptiesTheBooksList()
        {
            var folder = PageTree();
            Ui.Run(form =>
            {
                // Creates the book from one image, so the books list has an entry for Clear to
                // remove.
                form.CreateBook("Volume 1", Path.Combine(folder, "a.png"));

                form.Find<Button>("cmdClearBooks").PerformClick();

                Assert.Empty(form.Find<ListBox>("lstBooks").Items);
            });
        }
    }
}
