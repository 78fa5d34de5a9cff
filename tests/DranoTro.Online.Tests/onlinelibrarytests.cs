/*
 * Tests the online part-library path of DsnGlobal against the loopback server from
 * PartLibraryFixture. SearchPart finds a part by number, and GetComponentsFromId fetches a
 * component with its schematic subparts and PCB package. ShowLCSchSymbol turns those subparts into
 * library symbols and pages. GetLCPCBSymData and GetPcbViewData build PCB symbols, shared pad
 * definitions and per-layer pad shapes. The Points and Bounds helpers compare a shape's start and
 * end points exactly, and an SKPath's bounds to three decimal places.
 */
using System.Linq;
using DranoTro.Model;
using SkiaSharp;
using Xunit;

namespace DranoTro.Online.Tests
{
    /// <summary>
    /// Joining this collection gives the tests the shared fixture, which sets the service address
    /// variables before any call.
    /// </summary>
    [Collection("partlibrary")]
    public class OnlineLibraryTests
    {
        static void Points(float x1, float y1, float x2, float y2, PartData shape)
        {
            Assert.Equal(new[] { x1, y1, x2, y2 }, shape.StartPoint.Concat(shape.EndPoint));
        }

        static void Bounds(float left, float top, float right, float bottom, SKPath path)
        {
            Assert.Equal(left, path.Bounds.Left, 3);
            Assert.Equal(top, path.Bounds.Top, 3);
            Assert.Equal(right, path.Bounds.Right, 3);
            Assert.Equal(bottom, path.Bounds.Bottom, 3);
        }

        [Fact]
        public void SearchPart_answers_the_part_number_and_package()
        {
            // The query "555" is expected to resolve to NE555 in package SOIC8.150.
            LCEDAPart part = DsnGlobal.SearchPart("555");

            Assert.Equal("NE555", part.number);
            Assert.Equal("SOIC8.150", part.package);
        }

        [Fact]
        public void GetComponentsFromId_builds_a_subpart_only_for_a_component_without_any()
        {
            LCEDASchAndPCBPackageDatas timer = DsnGlobal.GetComponentsFromId(PartLibraryFixture.Timer);
            LCEDASchAndPCBPackageDatas dual = DsnGlobal.GetComponentsFromId(PartLibraryFixture.DualAmp);

            // The timer has no subparts of its own, so it gets one subpart holding the very same
            // dataStr object.
            Assert.Same(timer.dataStr, Assert.Single(timer.subparts).dataStr);
            Assert.Equal("SOIC8.150", timer.LCPCBPackageData.title);
            Assert.Equal(new[] { "LM358.1", "LM358.2" }, dual.subparts.Select(s => s.dataStr.head.c_para.name));
        }

        [Fact]
        public void ShowLCSchSymbol_places_each_shape_relative_to_the_head_with_y_up()
        {
            SchProject project = DsnGlobal.ShowLCSchSymbol(DsnGlobal.GetComponentsFromId(PartLibraryFixture.Timer));

            SchPartLibData lib = Assert.Single(project.Libs);
            Assert.Equal("package", Assert.Single(Assert.Single(project.Pages).Parts).PartType);
            // The dot in the package title SOIC8.150 becomes an underscore in the footprint, and
            // the prefix is U?.
            Assert.Equal(new object[] { "NE555", "NE555", "U?", "SOIC8_150" }, new object[] { lib.Value, lib.PackageName, lib.PartPrefix, lib.PCB_Footprint });
            // Box, ellipse and line span x 385..415 and y 290..310; pins are left out.
            Assert.Equal(new float[] { 0, 0, 30, 20 }, lib.BoundingBox);
            Assert.Equal(new[] { "rect", "ellipse", "pin", "pin", "svg", "line" }, lib.Datas.Select(d => d.PartType));
            // Coordinates are taken relative to the head with y flipped, so the box runs from
            // -10,10 to 10,-10.
            Points(-10, 10, 10, -10, lib.Datas[0]);
            Points(-4, -3, 4, 3, lib.Datas[1]);
            Assert.Equal(1, lib.Datas[1].LineWidth);
            SchLibPinGraph trig = (SchLibPinGraph)lib.Datas[2], vcc = (SchLibPinGraph)lib.Datas[3];
            // Each pin runs from the symbol edge outward. TRIG goes from -10,0 to -20,0 with
            // rotation 180, and VCC goes from 10,0 to 20,0 with rotation 0.
            Points(-10, 0, -20, 0, trig);
            Points(10, 0, 20, 0, vcc);
            Assert.Equal(new object[] { "1", "TRIG", 180, "2", "VCC", 0 }, new object[] { trig.PinNum, trig.PinName, trig.Rotation, vcc.PinNum, vcc.PinName, vcc.Rotation });
            Assert.True(lib.PinNumberVisable && lib.PinNameVisable);
            Assert.Equal("-5 5,5 5,0 10 z", ((SchSvgGraph)lib.Datas[4]).Svg);
            // The line spanning x 385..415 becomes -15..15 after the head offset.
            Points(-15, 0, 15, 0, lib.Datas[5]);
        }

        [Fact]
        public void GetLCPCBSymData_scales_pads_vias_and_tracks_and_shares_pad_definitions()
        {
            PcbData pcb = DsnGlobal.GetLCPCBSymData(DsnGlobal.GetComponentsFromId(PartLibraryFixture.Timer));

            PcbSymbolData symbol = Assert.Single(pcb.Symbols);
            Assert.Equal("SOIC8_150", symbol.Name);
            // Each pin is written as number, pad name, x,y and rotation, and the via has no
            // number.
            Assert.Equal(new[] { "1:Circle_16:-20,0:0", "2:Rect15x25:20,0:90", ":Vhole5:0,30:0" },
                symbol.Pins.Select(p => p.PinNum + ":" + p.PadName + ":" + p.XY[0] + "," + p.XY[1] + ":" + p.Rot));
            PcbPaddefData round = pcb.Paddefs[0], rect = pcb.Paddefs[1], via = pcb.Paddefs[2];
            Assert.Equal(new[] { "Circle_16", "Rect15x25", "Vhole5" }, pcb.Paddefs.Select(d => d.PadName));
            Bounds(-8, -8, 8, 8, round.Graphs.Single().Path);
            // The round pad's solder and paste sizes both equal its diameter of 16.
            Assert.Equal(new float[] { 16, 16, 16, 16 }, round.DSold.Concat(round.DPast));
            Assert.Null(round.Drill);
            Bounds(-7.5f, -12.5f, 7.5f, 12.5f, rect.Graphs.Single().Path);
            // The rectangular pad's solder size is 10 larger than 15x25 in each direction, and it
            // has a 10x10 drill but no paste size.
            Assert.Equal(new float[] { 25, 35, 10, 10 }, rect.DSold.Concat(rect.Drill));
            Assert.Null(rect.DPast);
            Assert.Equal(new float[] { 5, 5 }, via.Drill);
            Assert.Empty(via.Graphs);
            PcbPathData track = Assert.Single(symbol.Children);
            Assert.Equal("SilkTop", track.Layer);
            Assert.Equal(1, track.Width, 3);
            // The track's start and end share y -20, so its path bounds are a flat line from x -50
            // to 50.
            Bounds(-50, -20, 50, -20, track.Path);
        }

        [Fact]
        public void GetLCPCBSymData_skips_a_shape_whose_tag_names_no_table()
        {
            LCEDASchAndPCBPackageDatas timer = DsnGlobal.GetComponentsFromId(PartLibraryFixture.Timer);
            // An empty tag at the front of the shape list is skipped, leaving all three pins.
            timer.LCPCBPackageData.dataStr.shape.Insert(0, "");

            Assert.Equal(3, DsnGlobal.GetLCPCBSymData(timer).Symbols[0].Pins.Count);
        }

        [Fact]
        public void GetPcbViewData_puts_pad_shapes_on_their_pins_with_masks_and_pastes()
        {
            PcbData pcb = DsnGlobal.GetLCPCBSymData(DsnGlobal.GetComponentsFromId(PartLibraryFixture.Timer));

            DsnGlobal.GetPcbViewData(pcb);

            // GetPcbViewData fills the layer list, with five layers for this footprint.
            Assert.Equal(5, pcb.Layers.Count);
            PcbSymbolData symbol = pcb.Symbols[0];
            // The bottom pad gets its mask and paste, as large as the pad here.
            Assert.Equal(new[] { "BottomLayer", "BottomSolderMask", "BottomPaste" }, symbol.Pins[0].Graphs.Select(g => g.Layer));
            // The round pad of radius 8 at -20,0 spans -28..-12 by -8..8 on every layer.
            Assert.All(symbol.Pins[0].Graphs, g => Bounds(-28, -8, -12, 8, g.Path));
            // Turned by 90 degrees at 20,0.
            PcbPathData rect = symbol.Pins[1].Graphs.Single();
            Assert.Equal("MultiLayer", rect.Layer);
            // Turning the 15x25 pad by 90 degrees makes it 25 wide and 15 high around 20,0.
            Bounds(7.5f, -7.5f, 32.5f, 7.5f, rect.Path);
            // The bare via hole gets solder masks wider than the hole on both sides.
            PcbPinViaData via = symbol.Pins[2];
            Assert.Equal(new[] { "MechanicalLayer12", "TopSolderMask", "BottomSolderMask" }, via.Graphs.Select(g => g.Layer));
            Bounds(-2.5f, 27.5f, 2.5f, 32.5f, via.Graphs[0].Path);
            // The hole of diameter 5 at 0,30 spans 27.5..32.5, and the mask extends 2.95 further
            // on each side.
            Bounds(-5.45f, 24.55f, 5.45f, 35.45f, via.Graphs[1].Path);
        }

        [Fact]
        public void Every_other_shape_kind_converts()
        {
            LCEDASchAndPCBPackageDatas dual = DsnGlobal.GetComponentsFromId(PartLibraryFixture.DualAmp);

            SchProject project = DsnGlobal.ShowLCSchSymbol(dual);
            Assert.Equal(2, project.Pages.Count);
            // Each subpart of the dual amplifier gets its own page and a library symbol numbered
            // by its subpart index.
            Assert.Equal(new[] { 0, 1 }, project.Libs.Select(l => l.PartIndex));
            // AL and A (polygon and polyline only widen the bound box), then PT and PI.
            Assert.Equal(new[] { "-10 0,0 -10,10 0", "-10,0A10,10,0,0,0,10,0" }, project.Libs[0].Datas.Select(d => ((SchSvgGraph)d).Svg));
            Assert.Equal(new float[] { 0, 0, 50, 30 }, project.Libs[0].BoundingBox);
            Assert.Equal(new[] { "-10,0,10,0,0,20", "0,0,10,-10" }, project.Libs[1].Datas.Select(d => ((SchSvgGraph)d).Svg));
            Assert.Equal(new float[] { 0, 0, 20, 20 }, project.Libs[1].BoundingBox);

            PcbData pcb = DsnGlobal.GetLCPCBSymData(dual);
            // Oval and polygon pads are named from their shape and size, 16x8 and 20x20, and
            // centred on the origin.
            Assert.Equal(new[] { "Oval16x8", "Polygon20x20" }, pcb.Paddefs.Select(d => d.PadName));
            Bounds(-8, -4, 8, 4, pcb.Paddefs[0].Graphs[0].Path);
            Bounds(-10, -10, 10, 10, pcb.Paddefs[1].Graphs[0].Path);
            Assert.Equal(0, pcb.Symbols[0].Pins[1].Rot);
            // ARC, SOLIDREGION and svg.
            PcbPathData[] children = pcb.Symbols[0].Children.ToArray();
            Assert.Equal(new[] { "SilkTop", "TopLayer", "SilkTop" }, children.Select(c => c.Layer));
            Assert.Equal(new float[] { 10, 10 }, children[0].XY);
            Bounds(-10, -10, 10, 10, children[1].Path);
            Bounds(-50, 50, 100, 100, children[2].Path);
        }
    }
}
