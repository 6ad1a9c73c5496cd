/*
 * Builds test input: new folders under the system temp path, white 24bpp pages with an optional
 * black box as a Bitmap or as PNG bytes, and zip and RAR archives made from name and byte pairs.
 * Zip files are made with SharpZipLib. RAR files are written block by block with a BinaryWriter,
 * each block checked by part of a CRC32 from the same library.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Otamangle.Tests
{
    // Small pages and archives, made in a temp folder.
    public static class TestData
    {
        public static string NewFolder()
        {
            // A new GUID per call, so no two tests share a folder.
            var folder = Path.Combine(Path.GetTempPath(), "otamangle-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A white page with a black box drawn at the given rectangle, if any.
        public static Bitmap Page(int width, int height, Rectangle? box = null)
        {
            var page = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                if (box.HasValue)
                    g.FillRectangle(Brushes.Black, box.Value);
            }
            return page;
        }

        public static byte[] Png(int width, int height, Rectangle? box = null)
        {
            using (var page = Page(width, height, box))
            using (var stream = new MemoryStream())
            {
                page.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        // Entries whose name ends with "/" are folders.
        public static void Zip(string path, params (string Name, byte[] Data)[] entries)
        {
            using (var zip = ZipFile.Create(path))
            {
                // Additions are only collected until CommitUpdate writes them to the file.
                zip.BeginUpdate();
                foreach (var entry in entries)
                {
                    if (entry.Name.EndsWith("/"))
                        zip.AddDirectory(entry.Name);
                    else
                        zip.Add(new BytesSource(entry.Data), entry.Name);
                }
                zip.CommitUpdate();
            }
        }

        // A RAR 4 archive whose entries are stored: marker, archive header, a header before each entry's bytes, end block.
        // Entries whose name ends with "/" are folders.
        public static void Rar(string path, params (string Name, byte[] Data)[] entries)
        {
            using (var rar = new BinaryWriter(File.Create(path)))
            {
                // The seven-byte RAR 4 signature.
                rar.Write(Encoding.ASCII.GetBytes("Rar!\x1A\x07\0"));
                // The archive header block with six zero bytes after its fixed part.
                RarBlock(rar, 0x73, 0, new byte[6]);
                foreach (var entry in entries)
                {
                    var folder = entry.Name.EndsWith("/");
                    var name = Encoding.ASCII.GetBytes(entry.Name.TrimEnd('/'));
                    // Folder entries carry no bytes, so their sizes are zero.
                    var data = folder ? new byte[0] : entry.Data;
                    var header = new MemoryStream();
                    var h = new BinaryWriter(header);
                    // Packed and unpacked sizes are written with the same value, as the bytes are
                    // stored as they are.
                    h.Write(data.Length);
                    h.Write(data.Length);
                    h.Write((byte)2);
                    // The CRC32 of the entry's bytes.
                    h.Write((uint)Crc(data));
                    h.Write(0x50210000);
                    h.Write((byte)20);
                    h.Write((byte)0x30);
                    h.Write((short)name.Length);
                    // Folders and files get different attribute values, and at 876 different block
                    // flags.
                    h.Write(folder ? 0x10 : 0x20);
                    h.Write(name);
                    RarBlock(rar, 0x74, (ushort)(folder ? 0x80E0 : 0x8000), header.ToArray());
                    rar.Write(data);
                }
                // The closing block, with no bytes after its fixed part.
                RarBlock(rar, 0x7B, 0x4000, new byte[0]);
            }
        }

        private static void RarBlock(BinaryWriter rar, byte type, ushort flags, byte[] rest)
        {
            // A block is a 2-byte check, then type, flags, a 2-byte size and the rest. The size
            // counts the 7 fixed bytes plus the rest, so the end block's size is 7.
            var head = new byte[5 + rest.Length];
            head[0] = type;
            BitConverter.GetBytes(flags).CopyTo(head, 1);
            BitConverter.GetBytes((ushort)(7 + rest.Length)).CopyTo(head, 3);
            rest.CopyTo(head, 5);
            // The check is the low 16 bits of the CRC32 over everything after it in the block.
            rar.Write((ushort)Crc(head));
            rar.Write(head);
        }

        private static long Crc(byte[] data)
        {
            var crc = new Crc32();
            crc.Update(data);
            return crc.Value;
        }

        private class BytesSource : IStaticDataSource
        {
            private readonly byte[] _data;

            public BytesSource(byte[] data)
            {
                _data = data;
            }

            public Stream GetSource()
            {
                // A new stream over the same array each time the library asks for the data.
                return new MemoryStream(_data);
            }
        }
    }
}
