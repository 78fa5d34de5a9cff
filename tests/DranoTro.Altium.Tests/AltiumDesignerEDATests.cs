/*
 * Tests the schematic reader StreamMyProp, the PCB reader StreamDataProp and the project parser
 * ParamPrjPcbFile against files the tests write themselves. WriteSheet turns header records into
 * length-prefixed blocks with Block. WriteCompoundFile then stores those blocks as the FileHeader
 * stream of a compound file. Each test passes that path and a fresh SchProject to the reader, then
 * checks the pages, page parts and library symbols that come back. xUnit builds a new instance for
 * each test, so each test writes into its own temporary folder, which is created in the
 * constructor and deleted in Dispose.
 */
extern alias Mcdf3;

using System;
using System.IO;
using System.Linq;
using System.Text;
using DranoTro;
using DranoTro.Model;
using Xunit;
using Mcdf = Mcdf3::OpenMcdf;

namespace DranoTro.Altium.Tests
{
    /// <summary>
    /// The parser keeps its state in static fields, so these tests run one after another.
    /// </summary>
    [CollectionDefinition("altium", DisableParallelization = true)]
    public class AltiumCollection
    {
    }

    [Collection("altium")]
    public class AltiumDesignerEDATests : IDisposable
    {
        /// <summary>
        /// The folder name ends in the GUID in "N" form, 32 hex digits with no dashes, so tests
        /// never share a folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dranotro-altium-" + Guid.NewGuid().ToString("N"));

        public AltiumDesignerEDATests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every compound and text file the test wrote, and it
            // runs after each test.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// One block of the FileHeader stream: a 4-byte little-endian length (kind in the top
        /// byte), then the text and its terminating zero.
        /// </summary>
        private static byte[] Block(string text, int kind = 0)
        {
            // The trailing zero counts toward the length, so "AB" gives 3 body bytes.
            byte[] body = Encoding.UTF8.GetBytes(text + "\0");
            // The shift binds tighter than the OR, so kind lands in the top byte. For "binary"
            // with kind 1 the body is 7 bytes, giving 0x01000007, which is written as 07 00 00 01
            // on a little-endian host.
            return BitConverter.GetBytes(body.Length | kind << 24).Concat(body).ToArray();
        }

        /// <summary>
        /// Writes a compound file holding one stream, at the root or in one storage.
        /// </summary>
        private string WriteCompoundFile(string name, string storage, string stream, byte[] data)
        {
            string path = Path.Combine(dir, name);
            using (Mcdf.RootStorage root = Mcdf.RootStorage.Create(path))
            {
                // With a null storage name the stream goes at the root. Otherwise one child
                // storage is created to hold it, as the board test needs for board6/PcbData.
                Mcdf.Storage parent = storage == null ? (Mcdf.Storage)root : root.CreateStorage(storage);
                // The stream is closed inside the root's using block, so its bytes are written
                // before the root is disposed.
                using (Stream written = parent.CreateStream(stream))
                {
                    written.Write(data, 0, data.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// Writes sheet.schprj with one block for each record; a null record gives a binary block.
        /// </summary>
        private string WriteSheet(params string[] records)
        {
            // Records are joined in order. A null record becomes a kind-1 block with the text
            // "binary", and the page test puts one among the records to check that the records
            // after it still parse.
            byte[] data = records.SelectMany(record => record == null ? Block("binary", 1) : Block(record)).ToArray();
            // The file is always named sheet.schprj, which is where the page name "sheet" in the
            // assertions comes from.
            return WriteCompoundFile("sheet.schprj", null, DsnGlobal.Key_FileHeader, data);
        }

        [Fact]
        public void StreamMyProp_ReadsPageAndLibrary()
        {
            // The header is followed by a sheet, then a part at 100,200 with its rectangle, two
            // pins, designator, value, a RECORD=44 and a model name. After those come a binary
            // block, a three-point polyline, a junction, a power port, a sheet port and a net
            // label.
            string path = WriteSheet(
                "|HEADER=Schematic binary file|RECORD=15",
                "|RECORD=31|CUSTOMX=1500|CUSTOMY=950",
                "|RECORD=1|LIBREFERENCE=Res|PARTCOUNT=2|CURRENTPARTID=1|SOURCELIBRARYNAME=Lib.SchLib|LOCATION.X=100|LOCATION.Y=200",
                "|RECORD=14|OWNERPARTID=1|LOCATION.X=110|LOCATION.Y=195|CORNER.X=130|CORNER.Y=205|COLOR=128|AREACOLOR=11599871|ISSOLID=T",
                "|RECORD=2|OWNERPARTID=1|NAME=A|DESIGNATOR=1|PINCONGLOMERATE=58|PINLENGTH=10|LOCATION.X=110|LOCATION.Y=200",
                "|RECORD=2|OWNERPARTID=1|NAME=B|DESIGNATOR=2|PINCONGLOMERATE=16|PINLENGTH=10|LOCATION.X=130|LOCATION.Y=200",
                "|RECORD=34|OWNERPARTID=-1|NAME=Designator|TEXT=R1",
                "|RECORD=41|OWNERPARTID=-1|NAME=Value|TEXT=10k",
                "|RECORD=44",
                "|RECORD=45|MODELNAME=Axial-0.4",
                null,
                "|RECORD=27|LOCATIONCOUNT=3|X1=100|Y1=300|X2=200|Y2=300|X3=200|Y3=400|LINEWIDTH=1|COLOR=8388608",
                "|RECORD=29|LOCATION.X=200|LOCATION.Y=300|COLOR=128",
                "|RECORD=17|POWERSTYLE=2|TEXT=VCC|LOCATION.X=200|LOCATION.Y=400|ORIENTATION=1|COLOR=128|SHOWNETNAME=T",
                "|RECORD=18|NAME=In|IOTYPE=3|WIDTH=40|HEIGHT=10|LOCATION.X=50|LOCATION.Y=300|AREACOLOR=65535|COLOR=128|TEXTCOLOR=32768",
                "|RECORD=25|TEXT=Net1|LOCATION.X=150|LOCATION.Y=300|COLOR=128");

            SchProject project = AltiumDesignerEDA.StreamMyProp(path, new SchProject());

            SchPageData page = Assert.Single(project.Pages);
            Assert.Equal("sheet", page.Name);
            Assert.Equal(1500f, page.PageSize.Width);
            Assert.Equal(950f, page.PageSize.Height);
            // The three-point polyline becomes two wires, one per segment. The part's rectangle,
            // pins and parameters do not show up as page parts.
            Assert.Equal(new[] { "Part", "Wire", "Wire", "Junction", "Ground", "Port", "Text" }, page.Parts.Select(part => part.PartType));

            // Keys and values are read upper case; colours are "#RRGGBB" from the low byte up.
            SchPartData resistor = (SchPartData)page.Parts[0];
            Assert.Equal(new[] { 100f, 200f }, resistor.StartPoint);
            // The package comes from LIBREFERENCE Res, the reference and value from the records
            // named Designator and Value, and the footprint from MODELNAME, all upper-cased.
            Assert.Equal("RES", resistor.Propertys.Package);
            Assert.Equal("R1", resistor.Propertys.Reference);
            Assert.Equal("10K", resistor.Propertys.Value);
            Assert.Equal("AXIAL-0.4", resistor.Propertys.PCB_Footprint);
            Assert.Equal(new[] { 100f, 300f, 200f, 300f }, page.Parts[1].StartPoint.Concat(page.Parts[1].EndPoint));
            Assert.Equal(new[] { 200f, 300f, 200f, 400f }, page.Parts[2].StartPoint.Concat(page.Parts[2].EndPoint));
            // COLOR=8388608 is 0x800000, so its low byte 00 is red and its top byte 80 is blue,
            // giving "#000080". The junction's COLOR=128 gives "#800000".
            Assert.Equal("#000080", page.Parts[2].Color);
            Assert.Equal(new[] { 200f, 300f }, page.Parts[3].StartPoint);
            Assert.Equal("#800000", page.Parts[3].Color);
            SchPartData power = (SchPartData)page.Parts[4];
            // ORIENTATION=1 is expected to come out as rotation 270, and the package name is built
            // from POWERSTYLE=2.
            Assert.Equal(new object[] { 200f, 400f, 270, "POWERSTYLE2", "VCC" }, new object[] { power.StartPoint[0], power.StartPoint[1], power.Rotation, power.Propertys.Package, power.Propertys.Value });
            SchPartData port = (SchPartData)page.Parts[5];
            // The port's package joins IOTYPE, HEIGHT, WIDTH and the upper-cased name, so 3, 10,
            // 40 and In give PORT3_10_40_IN.
            Assert.Equal(new object[] { 50f, 300f, "PORT3_10_40_IN", "IN" }, new object[] { port.StartPoint[0], port.StartPoint[1], port.Propertys.Package, port.Propertys.Value });
            SchTextGraph label = (SchTextGraph)page.Parts[6];
            // The net label placed at 150,300 is expected 10 units higher, at 150,310.
            Assert.Equal(new object[] { 150f, 310f, "NET1", "#800000" }, new object[] { label.StartPoint[0], label.StartPoint[1], label.Text, label.Color });

            // Each distinct package gets one library symbol, in the order the page first meets it.
            Assert.Equal(new[] { "RES", "POWERSTYLE2", "PORT3_10_40_IN" }, project.Libs.Select(lib => lib.PackageName));
            SchPartLibData symbol = project.Libs[0];
            // The source library comes from SOURCELIBRARYNAME and the prefix R matches the
            // designator R1 without its digits. Pin names are expected hidden and pin numbers
            // shown.
            Assert.Equal(new object[] { "LIB.SCHLIB", 1, "R", false, true }, new object[] { symbol.PartSource, symbol.PartIndex, symbol.PartPrefix, symbol.PinNameVisable, symbol.PinNumberVisable });
            Assert.Equal(new[] { "Box", "Box", "Pin", "Pin" }, symbol.Datas.Select(shape => shape.PartType));
            // The solid rectangle, in part coordinates, then its outline in the border colour.
            Assert.Equal(new[] { 10f, -5f, 30f, 5f }, symbol.Datas[0].StartPoint.Concat(symbol.Datas[0].EndPoint));
            // AREACOLOR=11599871 is 0xB0FFFF. Read from the low byte up it gives red FF, green FF
            // and blue B0, so #FFFFB0. ISSOLID=T gives FillStyle "Color".
            Assert.Equal(new[] { "#FFFFB0", "Color", "#800000" }, new[] { symbol.Datas[0].Color, symbol.Datas[0].FillStyle, symbol.Datas[1].Color });
            SchLibPinGraph first = (SchLibPinGraph)symbol.Datas[2];
            SchLibPinGraph second = (SchLibPinGraph)symbol.Datas[3];
            // Pin A at 110,200 lies 10,0 from the part, so its end is 10,0 and its start is one
            // pin length further out at 0,0, with rotation 180. Pin B at 130,200 ends at 30,0 and
            // starts at 40,0 with rotation 0.
            Assert.Equal(new object[] { "A", "1", 180, 10f, 0f, 0f, 0f }, new object[] { first.PinName, first.PinNum, first.Rotation, first.EndPoint[0], first.EndPoint[1], first.StartPoint[0], first.StartPoint[1] });
            Assert.Equal(new object[] { "B", "2", 0, 30f, 0f, 40f, 0f }, new object[] { second.PinName, second.PinNum, second.Rotation, second.EndPoint[0], second.EndPoint[1], second.StartPoint[0], second.StartPoint[1] });
            // The power symbol is typed Ground and drawn with two lines.
            Assert.Equal(new[] { "Ground", "Line", "Line" }, new[] { project.Libs[1].Type }.Concat(project.Libs[1].Datas.Select(shape => shape.PartType)));
            Assert.Equal(new[] { "Svg", "Svg", "Text" }, project.Libs[2].Datas.Select(shape => shape.PartType));
            // The port takes its fill, border and text colours from AREACOLOR 65535, COLOR 128 and
            // TEXTCOLOR 32768, in that order.
            Assert.Equal(new[] { "#FFFF00", "#800000", "#008000" }, project.Libs[2].Datas.Select(shape => shape.Color));
        }

        [Theory]
        [InlineData("|RECORD=31|SHEETSTYLE=9", 4200f, 3200f)]
        [InlineData("|RECORD=31", 1150f, 760f)]
        public void StreamMyProp_StandardSheetTakesItsSize(string sheet, float width, float height)
        {
            // A minimal header with a RECORD count comes first, because a header without one
            // leaves the page empty.
            SchProject project = AltiumDesignerEDA.StreamMyProp(WriteSheet("|HEADER=Schematic binary file|RECORD=1", sheet), new SchProject());

            // SHEETSTYLE=9 is expected to give 4200 by 3200, and a sheet record with no style or
            // custom size gives 1150 by 760.
            Assert.Equal(new[] { width, height }, new[] { project.Pages[0].PageSize.Width, project.Pages[0].PageSize.Height });
        }

        [Fact]
        public void StreamMyProp_PrefixedTextIsDecodedThenUpperCased()
        {
            // UTF-8 text as it reads when its bytes are taken as code page 1252.
            string misread = Encoding.GetEncoding(1252).GetString(Encoding.UTF8.GetBytes("net\u4e2d"));
            // The MyComment_ prefix on TEXT marks a value whose misread bytes are turned back into
            // UTF-8 before upper-casing.
            string path = WriteSheet("|HEADER=Schematic binary file|RECORD=1", "|RECORD=25|MyComment_TEXT=" + misread + "|LOCATION.X=0|LOCATION.Y=0|COLOR=128");

            SchProject project = AltiumDesignerEDA.StreamMyProp(path, new SchProject());

            // Upper-casing changes only the Latin letters and leaves the non-Latin character as it
            // is.
            Assert.Equal("NET\u4e2d", ((SchTextGraph)Assert.Single(project.Pages[0].Parts)).Text);
        }

        [Fact]
        public void StreamMyProp_ShapesGoToTheirOwnPageOrSymbol()
        {
            // The records are a resistor owning a line, a line on the page, a capacitor, and a
            // second resistor using the same library reference Res.
            string path = WriteSheet(
                "|HEADER=Schematic binary file|RECORD=11",
                "|RECORD=1|LIBREFERENCE=Res|CURRENTPARTID=1|SOURCELIBRARYNAME=Lib.SchLib|LOCATION.X=100|LOCATION.Y=200",
                "|RECORD=13|OWNERPARTID=1|LOCATION.X=100|LOCATION.Y=200|CORNER.X=120|CORNER.Y=200|LINEWIDTH=1|COLOR=128",
                "|RECORD=34|OWNERPARTID=-1|NAME=Designator|TEXT=R1",
                "|RECORD=44",
                "|RECORD=13|LOCATION.X=10|LOCATION.Y=20|CORNER.X=30|CORNER.Y=20|LINEWIDTH=1|COLOR=128",
                "|RECORD=1|LIBREFERENCE=Cap|CURRENTPARTID=1|SOURCELIBRARYNAME=Lib.SchLib|LOCATION.X=300|LOCATION.Y=200",
                "|RECORD=34|OWNERPARTID=-1|NAME=Designator|TEXT=C1",
                "|RECORD=44",
                "|RECORD=1|LIBREFERENCE=Res|CURRENTPARTID=1|SOURCELIBRARYNAME=Lib.SchLib|LOCATION.X=500|LOCATION.Y=200",
                "|RECORD=34|OWNERPARTID=-1|NAME=Designator|TEXT=R2",
                "|RECORD=44");

            SchProject project = AltiumDesignerEDA.StreamMyProp(path, new SchProject());

            // A line drawn on the page stays there; the one inside the part is in part coordinates.
            Assert.Equal(new[] { "Part", "Line", "Part", "Part" }, project.Pages[0].Parts.Select(part => part.PartType));
            Assert.Equal(new[] { 10f, 20f, 30f, 20f }, project.Pages[0].Parts[1].StartPoint.Concat(project.Pages[0].Parts[1].EndPoint));
            PartData symbolLine = Assert.Single(project.Libs[0].Datas);
            // The owned line runs from 100,200 to 120,200, and subtracting the part location
            // 100,200 gives 0,0 to 20,0.
            Assert.Equal(new[] { 0f, 0f, 20f, 0f }, symbolLine.StartPoint.Concat(symbolLine.EndPoint));
            // The second resistor reuses its symbol and leaves the capacitor's prefix alone.
            Assert.Equal(new[] { "R", "C" }, project.Libs.Select(lib => lib.PartPrefix));
        }

        [Fact]
        public void StreamMyProp_PortsOfOtherWidthOrNameGetTheirOwnSymbol()
        {
            // There are three ports: In at width 40, Clock at width 60, and In at width 40 again,
            // which should reuse the first symbol.
            string path = WriteSheet(
                "|HEADER=Schematic binary file|RECORD=3",
                "|RECORD=18|NAME=In|IOTYPE=1|WIDTH=40|HEIGHT=10|LOCATION.X=0|LOCATION.Y=0|AREACOLOR=65535|COLOR=128|TEXTCOLOR=32768",
                "|RECORD=18|NAME=Clock|IOTYPE=1|WIDTH=60|HEIGHT=10|LOCATION.X=0|LOCATION.Y=50|AREACOLOR=65535|COLOR=128|TEXTCOLOR=32768",
                "|RECORD=18|NAME=In|IOTYPE=1|WIDTH=40|HEIGHT=10|LOCATION.X=0|LOCATION.Y=100|AREACOLOR=65535|COLOR=128|TEXTCOLOR=32768");

            SchProject project = AltiumDesignerEDA.StreamMyProp(path, new SchProject());

            Assert.Equal(new[] { "IN", "CLOCK" }, project.Libs.Select(lib => ((SchTextGraph)lib.Datas[2]).Text));
            // The wider port's outline path carries its 60-unit width as an L60 segment.
            Assert.Contains(" L60 ", ((SchSvgGraph)project.Libs[1].Datas[0]).Svg);
            // Each page part is mapped to the index of its symbol, so both In ports point at index
            // 0.
            Assert.Equal(new[] { 0, 1, 0 }, project.Pages[0].Parts.Select(part => project.Libs.FindIndex(lib => lib.PackageName == ((SchPartData)part).Propertys.Package)));
        }

        [Fact]
        public void StreamMyProp_HeaderWithoutRecordCount_AddsEmptyPage()
        {
            // The header has no RECORD= field, so the sheet record after it is not applied.
            string path = WriteSheet("|HEADER=Schematic binary file", "|RECORD=31|CUSTOMX=1500|CUSTOMY=950");

            SchProject project = AltiumDesignerEDA.StreamMyProp(path, new SchProject());

            SchPageData page = Assert.Single(project.Pages);
            Assert.Empty(page.Parts);
            // Width 0 shows that the CUSTOMX=1500 sheet record was ignored.
            Assert.Equal(0f, page.PageSize.Width);
        }

        [Fact]
        public void OtherPaths_ReturnWhatTheyWereGiven()
        {
            SchProject project = new SchProject();
            // A path that does not exist gives back the same project object with no page added.
            Assert.Same(project, AltiumDesignerEDA.StreamMyProp(Path.Combine(dir, "missing.schdoc"), project));
            Assert.Empty(project.Pages);

            // This writes a PCB compound file with a three-byte PcbData stream inside storage
            // board6.
            string board = WriteCompoundFile("board.pcbdoc", "board6", "PcbData", new byte[] { 1, 2, 3 });
            PcbData pcbData = new PcbData();
            Assert.Same(pcbData, AltiumDesignerEDA.StreamDataProp(board, pcbData));
        }

        [Fact]
        public void ParamPrjPcbFile_ReadsSections()
        {
            string path = Path.Combine(dir, "project.prjpcb");
            // Lines before the first [section] are dropped, and a value keeps any further = signs.
            // Entries with an empty value or empty key are skipped. A line that starts with a key
            // stays an entry even when its value is bracketed, and surrounding spaces are trimmed.
            File.WriteAllText(path, "Before=header\n[Design]\nVersion = 1.0\nFormula=a=b\nEmpty=\n=NoKey\n\nkey=[not a header]\n[Document1]\n DocumentPath=sheet.SchDoc \n");

            var sections = AltiumDesignerEDA.ParamPrjPcbFile(path);

            // Sections and keys keep the order they have in the file.
            Assert.Equal(new[] { "Design", "Document1" }, sections.Keys);
            Assert.Equal(new[] { "Version", "Formula", "key" }, sections["Design"].Keys);
            Assert.Equal(new[] { "1.0", "a=b", "[not a header]" }, sections["Design"].Values);
            Assert.Equal("sheet.SchDoc", sections["Document1"]["DocumentPath"]);
        }
    }
}
