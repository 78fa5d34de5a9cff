extern alias Mcdf3;

using System.IO;
using Mcdf3::OpenMcdf;

namespace DranoTro.Sch.Tests
{
    /// <summary>
    /// Bytes in the layout DranoTro's readers take: little-endian numbers, strings as a 2-byte
    /// length, the characters and a zero, records opening with a tag, a length, padding, the end
    /// marker FF E4 5C 39 that the readers scan for and an empty trailing block.
    /// </summary>
    internal sealed class Bytes
    {
        private readonly MemoryStream stream = new MemoryStream();

        public Bytes B(params int[] values)
        {
            foreach (int value in values)
            {
                stream.WriteByte((byte)value);
            }
            return this;
        }

        public Bytes Z(int count) => B(new int[count]);

        public Bytes U16(int value) => B(value, value >> 8);

        public Bytes U32(int value) => B(value, value >> 8, value >> 16, value >> 24);

        public Bytes S(string text)
        {
            U16(text.Length);
            foreach (char c in text)
            {
                B(c);
            }
            return B(0);
        }

        public Bytes M() => B(0xFF, 0xE4, 0x5C, 0x39);

        public Bytes Head(int tag, int pad = 4) => B(tag).U32(256).Z(pad).M().U32(0);

        /// <summary>
        /// A library pin from its hot point to its end, named name, an input of electrical type 2.
        /// </summary>
        public Bytes Pin(string name, int hotX, int hotY, int endX, int endY) =>
            Head(0x1A).S(name).U32(endX).U32(endY).U32(hotX).U32(hotY).Z(2).U16(1).U32(2).Z(4).U16(0);

        public byte[] ToArray() => stream.ToArray();
    }

    /// <summary>
    /// Writes a schematic design file with OpenMcdf 3.3.0: FileHeader (string table Reference,
    /// Value, 10k, VCC, IN), Document (symbol RES 40x20: a rectangle, a polygon, a polyline and
    /// pin 1; a part record naming it and pin 1), Storage (packages PORTR 20x10 with a pin and CAP
    /// in stream Pkg; stream PARTS, which the reader skips), SchDoc/Design/Data with pages Page1
    /// and Page2 (empty but for a title block), 1200x1000.
    /// </summary>
    internal static class DesignFile
    {
        public static void Write(string path, bool withSchDoc = true)
        {
            using (RootStorage root = RootStorage.Create(path))
            {
                Put(root, "FileHeader", new Bytes().Z(48).U16(1).Z(190).U32(5)
                    .S("Reference").S("Value").S("10k").S("VCC").S("IN").U16(0).Z(8).S(""));
                Put(root, "Document", new Bytes().Z(2).U16(1).S("Cache").U16(2)
                    .S("RES").Z(10).Head(0x21).S("RES").S("Resistors").U32(0).U16(3)
                    .B(0x28, 0).U32(256).Z(4).U32(0).U32(0).U32(40).U32(20).Z(16).M().U32(0)
                    .B(0x2C, 0).U32(256).Z(20).U16(3).U16(0).U16(0).U16(0).U16(40).U16(20).U16(0).M().U32(0)
                    .B(0x2D, 0).U32(256).Z(12).U16(2).U16(20).U16(0).U16(20).U16(40).M().U32(0)
                    .Z(4).U16(40).U16(20).U16(1).Pin("1", 50, 10, 40, 10).U16(0)
                    .S("RES").Z(10).Head(0x20).S("").S("RES").U16(1).S("1").B(0)
                    .Z(6));
                Storage storage = root.CreateStorage("Storage");
                Put(storage, "Pkg", Packages("PORTR", "CAP"));
                Put(storage, "PARTS", Packages("SKIPPED", "SKIPPED2"));
                if (withSchDoc)
                {
                    Storage data = root.CreateStorage("SchDoc").CreateStorage("Design").CreateStorage("Data");
                    Put(data, "Page1", Page("Page1").U16(1)
                        .Head(0x14).U32(1).Z(4).U32(0).U32(100).U32(200).U32(300).U32(200).B(2)
                        .U16(1).Head(0x31, 0).U32(150).U32(195).Z(12).S("NET1").U16(0).Z(8)
                        .U16(2).Head(0x0D, 34).U32(-1).U32(-1).S("RES").Z(12).U16(500).U16(400).Z(4)
                        .U16(1).Head(0x27, 0).U32(0).U16(10).U16(20).Z(6)
                        .Z(1).S("R1").U32(2).Z(10).U16(0).S("").Z(2)
                        .Head(0x0C).Z(8).S("BLK").Z(20).U16(1).Head(0x27, 0).U32(0).U16(33).U16(44).Z(6).Z(1).S("B1").Z(16)
                        .U16(1).Head(0x17, 25).U32(4).U32(-1).S("PORTR").Z(12).U16(100).U16(400).Z(4).U16(0).Z(10)
                        .U16(1).Head(0x25, 16).U32(3).U32(-1).S("VCC").Z(12).U16(600).U16(100).Z(4).U16(0).Z(6)
                        .U16(0).U16(0)
                        .U16(1).Head(0x1D).U32(0).U32(800).U32(300).U32(810).U32(290).Z(8)
                        .U16(1).Head(0x37).Z(8).S("").Z(20).U16(0).Head(0x02, 0).S("").S("").U32(0).U16(1)
                        .B(0x57, 0).U32(256).Z(12).U16(2).U16(900).U16(700).U16(950).U16(750).M().U32(0).Z(8));
                    Put(data, "Page2", Page("Page2").Z(16));
                }
            }
        }

        #region Document properties the reader skips, library items and flags, part parameters
        /// <summary>
        /// Writes a design with the FileHeader string Reference; a Document whose instance Cache
        /// holds a net pin property (one byte of data, skipped) and symbol SYM 40x20 with a
        /// composite item of points (0,0), (40,20), (40,0) (stored y first), and whose page port
        /// PORT holds a skipped property and symbol PP with prefix U, flags 4 (pin numbers shown,
        /// pin names not); Write's packages in the Storage (PORTR's flags 5, CAP's 0); and Page1,
        /// holding one VCC symbol with a Reference parameter at offset -5,-3.
        /// </summary>
        public static void WriteLibraryCases(string path)
        {
            using (RootStorage root = RootStorage.Create(path))
            {
                Put(root, "FileHeader", new Bytes().Z(48).U16(1).Z(190).U32(1).S("Reference").U16(0).Z(8).S(""));
                Put(root, "Document", new Bytes().Z(2).U16(1).S("Cache").U16(2)
                    .S("N").Z(10).B(0x24).U32(1).Z(5)
                    .S("SYM").Z(10).Head(0x21).S("SYM").S("").U32(0).U16(1)
                    .B(0x57, 0).U32(256).Z(12).U16(3).U16(0).U16(0).U16(20).U16(40).U16(0).U16(40).M().U32(0)
                    .Z(4).U16(40).U16(20).U16(0).U16(0)
                    .U16(1).S("PORT").U16(2)
                    .S("P").Z(10).B(0x21).U32(1).Z(5)
                    .S("PP").Z(10).Head(0x18).S("PP").S("").U32(0).U16(0).Z(4).U16(20).U16(10).U16(0).U16(0)
                    .S("").S("").S("U").S("").B(4, 0)
                    .U16(0).U16(0));
                Put(root.CreateStorage("Storage"), "Pkg", Packages("PORTR", "CAP"));
                Put(root.CreateStorage("SchDoc").CreateStorage("Design").CreateStorage("Data"), "Page1", Page("Page1").Z(6)
                    .U16(1).Head(0x25, 16).U32(0).U32(-1).S("VCC").Z(12).U16(600).U16(100).Z(4)
                    .U16(1).Head(0x27, 0).U32(0).U16(-5).U16(-3).Z(6).Z(6).Z(8));
            }
        }
        #endregion

        /// <summary>
        /// A page's head and its first four lists: one title block, then part types, type values
        /// and property types, left empty.
        /// </summary>
        private static Bytes Page(string name) =>
            new Bytes().Head(0x0A).S(name).S("A").Z(24).U32(1200).U32(1000).Z(124).U16(1).B(0x41).U32(16).Z(20).Z(6);

        private static Bytes Packages(string withPin, string other) =>
            new Bytes().U16(1).Head(0x06).S("Lib").S("").U16(0).U16(2)
                .Head(0x18).S(withPin).S("").Z(4).U16(0).Z(4).U16(20).U16(10).U16(1).Pin("1", 20, 5, 0, 5).U16(0)
                .S(withPin).S("").S("J").S("").B(5, 0)
                .Head(0x18).S(other).S("").Z(4).U16(0).Z(4).U16(10).U16(10).U16(0).U16(0)
                .S(other).S("").S("C").S("").B(0, 0)
                .B(0);

        private static void Put(Storage storage, string name, Bytes content)
        {
            byte[] bytes = content.ToArray();
            using (Stream stream = storage.CreateStream(name))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
