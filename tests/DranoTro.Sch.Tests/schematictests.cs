/*
 * Builds sample design files with DesignFile, reads them back through DsnGlobal.StreamProperties,
 * and checks the results. The checks cover pages, placed parts and their properties, library
 * symbols and their flags, and shape positions. GetPagesViewData is then checked for the paths it
 * draws and for which libraries it keeps. Each test writes its own file at a fresh temp path, and
 * Dispose deletes it. Failure tests check the exception for a file that is not a compound file and
 * for a design without its SchDoc storage. The Mcdf3 alias names the OpenMcdf assembly whose
 * FileFormatException that first case expects.
 */
extern alias Mcdf3;

using System;
using System.IO;
using System.Linq;
using DranoTro.Model;
using SkiaSharp;
using Xunit;

namespace DranoTro.Sch.Tests
{
    /// <summary>
    /// DsnGlobal keeps static state (its shared paint), so every test that parses stays in this
    /// one class, which xunit runs one test at a time.
    /// </summary>
    public class SchematicTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, and xunit builds one instance per test, so no two tests
        /// share a file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "dranotro-" + Guid.NewGuid().ToString("N") + ".dsn");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so tests that never write one
            // still clean up.
            File.Delete(path);
        }

        /// <summary>
        /// Class and position of a shape or part: "SchLineGraph:1,2>3,4".
        /// </summary>
        private static string Where(PartData part)
        {
            // A null point adds nothing, so a part without a position reads as its class and a
            // colon, as with "SchPartData:" below.
            return part.GetType().Name + ":" + (part.StartPoint == null ? "" : string.Join(",", part.StartPoint))
                + (part.EndPoint == null ? "" : ">" + string.Join(",", part.EndPoint));
        }

        [Fact]
        public void StreamPropertiesReadsPagesPartsAndLibraries()
        {
            DesignFile.Write(path);
            SchProject project = DsnGlobal.StreamProperties(path);

            Assert.Equal(new[] { "Page1", "Page2" }, project.Pages.Select(p => p.PageName));
            SchPageData page = project.Pages[0];
            Assert.Equal(new SKSize(1200, 1000), page.PageSize);
            // Page y runs down from the page height; the placed part is moved to its symbol's centre.
            Assert.Equal(new[] { "SchLineGraph:100,800>300,800", "SchJunctionGraph:300,800", "SchTextGraph:150,805",
                "SchPartData:520,590", "SchPartData:100,600", "SchPartData:600,900", "SchLineGraph:800,700>810,710",
                "SchPartData:", "SchSvgGraph:" }, page.Parts.Select(Where));
            Assert.Equal("NET1", ((SchTextGraph)page.Parts[2]).Text);
            PartPropertys part = ((SchPartData)page.Parts[3]).Propertys;
            Assert.Equal(new[] { "R1", "10k", "RES", "RES" }, new[] { part.Reference, part.Value, part.Package, part.LibReference });
            Assert.Equal(new[] { "Port", "Sym", "Line", "port" }, page.Parts.Skip(4).Take(4).Select(p => p.PartType));
            Assert.Equal(new[] { "IN", "VCC" }, page.Parts.Skip(4).Take(2).Select(p => ((SchPartData)p).Propertys.Value));
            Assert.Equal("M700,100L750,50", ((SchSvgGraph)page.Parts[8]).Svg);

            // Stream PARTS of the Storage is skipped; library shapes are moved to the symbol's centre.
            Assert.Equal(new[] { "RES", "PORTR", "CAP" }, project.Libs.Select(l => l.Name));
            SchPartLibData symbol = project.Libs[0];
            Assert.Equal(new[] { "RES", "Resistors" }, new[] { symbol.PartLibId, symbol.PartSource });
            // The box is 40 wide and 20 high, and the shapes are offset so it is centred on 0,0,
            // giving the corners -20,10 and 20,-10 seen below.
            Assert.Equal(new float[] { 0, 0, 40, 20 }, symbol.BoundingBox);
            Assert.Equal(new[] { "SchBoxGraph:-20,10>20,-10", "SchSvgGraph:", "SchSvgGraph:", "SchLibPinGraph:30,0>20,0" }, symbol.Datas.Select(Where));
            Assert.Equal(new[] { "M-20,10L20,10L-20,-10Z", "M-20,-10L20,-10" }, symbol.Datas.OfType<SchSvgGraph>().Select(g => g.Svg));
            SchLibPinGraph pin = (SchLibPinGraph)symbol.Datas[3];
            Assert.Equal(new[] { "Pin", "1" }, new[] { pin.PartType, pin.PinName });
            Assert.Equal(new[] { "J", "C" }, project.Libs.Skip(1).Select(l => l.PartPrefix));

            // A page name limits the pages read to that one, but every library is still read, so
            // Libs keeps all three.
            SchProject second = DsnGlobal.StreamProperties(path, "Page2");
            Assert.Equal("Page2", Assert.Single(second.Pages).PageName);
            Assert.Equal(3, second.Libs.Count);
        }

        [Fact]
        public void GetPagesViewDataDrawsPartsAndKeepsTheLibrariesInUse()
        {
            DesignFile.Write(path);
            SchProject project = DsnGlobal.GetPagesViewData(DsnGlobal.StreamProperties(path));

            // Only libraries that placed parts use are kept, so CAP drops out of the three that
            // were read.
            Assert.Equal(new[] { "RES", "PORTR" }, project.Libs.Select(l => l.Name));
            Assert.All(project.Libs.SelectMany(l => l.Datas).Where(d => d is SchLibPinGraph || d is SchSvgGraph), d => Assert.False(d.Graph.Path.IsEmpty));
            SchPageData page = project.Pages[0];
            Assert.False(page.Parts.Single(p => p.PartType == "Line").Graph.Path.IsEmpty);
            // The port is drawn with its package's pin, placed at the port.
            SchPartData port = (SchPartData)page.Parts.Single(p => p.PartType == "Port");
            // A zero-height rectangle: a horizontal pin from x 90 to 110 at y 600, centred on the
            // port's position 100,600.
            Assert.Equal(new SKRect(90, 600, 110, 600), port.Graph[0].Path.Bounds);
        }

        #region Document properties the reader skips, library items and flags, part parameters
        [Fact]
        public void PinNumbersShowWhereTheirFlagBitIsSet()
        {
            // Flag 5 is 4 plus 1, and PORTR shows both, so bit 4 turns on pin numbers and bit 1
            // pin names; Skip(1) leaves out SYM, the first library.
            DesignFile.WriteLibraryCases(path);
            // PP's flags are 4 (pin numbers only), PORTR's 5, CAP's 0.
            Assert.Equal(new[] { "PP:True,False", "PORTR:True,True", "CAP:False,False" }, DsnGlobal.StreamProperties(path).Libs.Skip(1)
                .Select(l => l.Name + ":" + l.PinNumberVisable + "," + l.PinNameVisable));
        }

        [Fact]
        public void SkippedPropertiesAndCompositeItemsLeaveTheSymbolsWhole()
        {
            DesignFile.WriteLibraryCases(path);
            SchProject project = DsnGlobal.StreamProperties(path);
            // The skipped properties and composite items drop no symbol: all four libraries come
            // back in order.
            Assert.Equal(new[] { "SYM", "PP", "PORTR", "CAP" }, project.Libs.Select(l => l.Name));
            // Path data like the other library shapes, moved to the symbol's centre.
            Assert.Equal("M-20,10L20,-10L20,10", Assert.IsType<SchSvgGraph>(Assert.Single(project.Libs[0].Datas)).Svg);
        }

        [Fact]
        public void AParameterAtANegativeOffsetKeepsItsSign()
        {
            DesignFile.WriteLibraryCases(path);
            // The reference text keeps both minus signs of the offset.
            Assert.Equal("-5,-3", ((SchPartData)DsnGlobal.StreamProperties(path).Pages[0].Parts.Single()).Propertys.Reference);
        }
        #endregion

        [Fact]
        public void AFileThatIsNotACompoundFileFails()
        {
            File.WriteAllText(path, "not a design");
            // Plain text is not a compound file, so opening it fails inside OpenMcdf before any
            // stream is read.
            Assert.Throws<Mcdf3::OpenMcdf.FileFormatException>(() => DsnGlobal.StreamProperties(path));
        }

        [Fact]
        public void ADesignWithoutSchDocFails()
        {
            // Passing false writes the file without the SchDoc storage, and the reader reports
            // that as a missing directory.
            DesignFile.Write(path, false);
            Assert.Throws<DirectoryNotFoundException>(() => DsnGlobal.StreamProperties(path));
        }

        [Fact]
        public void StyleAndPinTypeHelpersMapEachCode()
        {
            // For these four helpers, an unknown code such as 9 falls back to the name of code 0.
            Assert.Equal(new[] { "FNONE", "FCLR", "FSHADOW", "FNONE" }, new uint[] { 0, 1, 2, 9 }.Select(DsnGlobal.GetFillStyleString));
            Assert.Equal(new[] { "NO_HATCH", "MH_MHATCH4_0_15", "MP_MESH4_S15", "MP_MOUNT_S15", "MP_MESH4_2_S15", "MP_SMSTAR_S15", "NO_HATCH" },
                new uint[] { 0, 1, 2, 3, 4, 5, 9 }.Select(DsnGlobal.GetHatchStyleString));
            Assert.Equal(new[] { "S_SOLID", "S_DASH", "S_DASHDOT", "S_DOT", "S_SMALLDASH", "S_CUSTOM", "S_SOLID" },
                new uint[] { 0, 1, 2, 3, 4, 5, 9 }.Select(DsnGlobal.GetLineStyleString));
            Assert.Equal(new[] { "SW_0", "SW_SMALL", "SW_MEDIUM", "SW_LARGE", "SW_0" }, new uint[] { 0, 1, 2, 3, 9 }.Select(DsnGlobal.GetLineWidthString));
            // The pin type names are hidden strings: they are only compared here, never read.
            uint[] types = { 0, 1, 2, 3, 4, 5, 6, 7 };
            // Each name, read back with text after a comma, gives its code again, so the extra
            // field does not disturb the parse.
            Assert.Equal(types, types.Select(t => DsnGlobal.GetDsnPinType(DsnGlobal.GetPinTypeString(t) + ",x")));
            // Out-of-range pin codes give the name of code 4, unlike the fallback to 0 of the
            // helpers above.
            Assert.Equal(DsnGlobal.GetPinTypeString(4), DsnGlobal.GetPinTypeString(99));
            Assert.Equal(0u, DsnGlobal.GetDsnPinType("unknown"));
        }

        [Fact]
        public void StreamPropertiesLeavesTheFileClosed()
        {
            DesignFile.Write(path);
            DsnGlobal.StreamProperties(path);
            DsnGlobal.StreamProperties(path, "Page2");
            // FileShare.None throws an IOException if either read left a handle open, so opening
            // here shows both calls closed the file.
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void GetPagesViewDataGivesAnEllipseHalfItsCornerSpanAsRadii()
        {
            SchProject project = new SchProject();
            project.Pages.Add(new SchPageData());
            project.Pages[0].Parts.Add(new SchEllipseGraph { PartType = "Ellipse", StartPoint = new float[] { 0, 0 }, EndPoint = new float[] { 10, 6 } });

            GraphPath graph = DsnGlobal.GetPagesViewData(project).Pages[0].Parts[0].Graph;
            // The radii are half the span, 10/2 = 5 and 6/2 = 3, and Data is exactly this unclosed
            // fragment.
            Assert.Equal("<ellipse rx=\"5\" ry=\"3", graph.Data);
            Assert.Equal(new SKRect(0, 0, 10, 6), graph.Path.Bounds);
        }
    }
}
