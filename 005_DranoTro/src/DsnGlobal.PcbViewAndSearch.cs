/*
 * Builds the drawable shapes of a board's pad definitions, copies them onto the footprint pins and
 * vias that use each pad, and then indexes footprints and vias in R-trees by bounding box for
 * spatial lookup. GetGraphFromData turns one '~'-separated shape string into an SKPath around the
 * origin, then rotates it by Rot and moves it to XY. Two more methods query online services over
 * HTTP: one posts a search term and gets back a part number and package, the other fetches a
 * component by id and makes sure it has at least one subpart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;
using SkiaSharp;
using System.Threading.Tasks;
using DranoTro.Model;
using RTree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DranoTro
{
    public static partial class DsnGlobal
    {
        /// <summary>
        /// 仅处理 焊盘 封装 过孔 等单元信息，不操作导线数据
        /// </summary>
        /// <param name="pcbData"></param>
        public static void GetPcbViewData(PcbData pcbData)
        {
            // Null data or a null layer list ends the method. An empty layer list is instead
            // replaced by a default five-layer stack, so the mirror lookup below has layers to
            // swap.
            if (pcbData == null || pcbData.Layers == null) return;
            if (pcbData.Layers.Count == 0) pcbData.Layers = JsonConvert.DeserializeObject<List<PcbLayer>>("[{\"Name\":\"TopLayer\",\"ShowNo\":1,\"Color\":\"#ff0000\"},{\"Name\":\"MidLayer1\",\"ShowNo\":2,\"Color\":\"#ffff00\"},{\"Name\":\"MidLayer2\",\"ShowNo\":3,\"Color\":\"#ff00ff\"},{\"Name\":\"BottomLayer\",\"ShowNo\":4,\"Color\":\"#0000ff\"},{\"Name\":\"Silkscreen\",\"ShowNo\":5,\"Color\":\"#ffffff\"}]");

            // 处理存在焊盘大小 实时手动绘制方式
            Parallel.ForEach(pcbData.Paddefs, paddef =>
            {
                // A pad drawn only on TopLayer gets a copy on every layer named MultiLayer. Each
                // pad is handled in its own parallel iteration.
                if (paddef.Graphs.Count == 1 && paddef.Graphs[0].Layer == "TopLayer")
                {
                    foreach (var multiLayer in pcbData.Layers.FindAll(pcbLayer => pcbLayer.Name == "MultiLayer"))
                    {
                        var copy = new PcbPathData(paddef.Graphs[0]);
                        copy.Layer = multiLayer.Name;
                        paddef.Graphs.Add(copy);
                    }
                }

                if (paddef.DSold != null)
                {
                    var path1 = paddef.Graphs.Find(graph => graph.Layer == "TopSolderMask");
                    if (path1 != null)
                    {
                        // The second argument is half the gap between the larger solder-mask size
                        // and the larger side of the existing shape. For example, DSold {60,40} on
                        // a 50×30 shape gives (60−50)/2 = 5.
                        var path2 = new PcbPathData(path1, (Math.Max(paddef.DSold[0], paddef.DSold[1]) - Math.Max(path1.Path.Bounds.Width, path1.Path.Bounds.Height)) / 2);
                        path2.Layer = "TopSolderMask";
                        path2.IsFill = true;
                        paddef.Graphs.Add(path2);
                    }

                    path1 = paddef.Graphs.Find(graph => graph.Layer == "BottomLayer");
                    if (path1 != null)
                    {
                        var path2 = new PcbPathData(path1, (Math.Max(paddef.DSold[0], paddef.DSold[1]) - Math.Max(path1.Path.Bounds.Width, path1.Path.Bounds.Height)) / 2);
                        path2.Layer = "BottomSolderMask";
                        path2.IsFill = true;
                        paddef.Graphs.Add(path2);
                    }
                }

                // Paste shapes follow the solder-mask rule above, with DPast in place of DSold.
                if (paddef.DPast != null)
                {
                    var path1 = paddef.Graphs.Find(graph => graph.Layer == "TopPaste");
                    if (path1 != null)
                    {
                        var path2 = new PcbPathData(path1, (Math.Max(paddef.DPast[0], paddef.DPast[1]) - Math.Max(path1.Path.Bounds.Width, path1.Path.Bounds.Height)) / 2);
                        path2.Layer = "TopPaste";
                        path2.IsFill = true;
                        paddef.Graphs.Add(path2);
                    }

                    path1 = paddef.Graphs.Find(graph => graph.Layer == "BottomLayer");
                    if (path1 != null)
                    {
                        var path2 = new PcbPathData(path1, (Math.Max(paddef.DPast[0], paddef.DPast[1]) - Math.Max(path1.Path.Bounds.Width, path1.Path.Bounds.Height)) / 2);
                        path2.Layer = "BottomPaste";
                        path2.IsFill = true;
                        paddef.Graphs.Add(path2);
                    }
                }

                if (paddef.Drill != null)
                {
                    // Every shape on a layer outside this copper, mask and paste list gets the
                    // drill outline appended. The outline is a Drill-sized rectangle with a corner
                    // radius of half its shorter side. Drill {30,60} gives a 30×60 slot with
                    // radius 15, and a square drill gives a circle.
                    foreach (var path1 in paddef.Graphs.FindAll(graph => graph.Layer != "TopPaste" && graph.Layer != "BottomPaste" && graph.Layer != "TopLayer" && graph.Layer != "MultiLayer" && graph.Layer != "BottomLayer" && graph.Layer != "TopSolderMask" && graph.Layer != "BottomSolderMask"))
                    {
                        var path2 = new SKPath();
                        float radius = Math.Min(paddef.Drill[0], paddef.Drill[1]) / 2;
                        path2.AddRoundRect(new SKRect(-paddef.Drill[0] / 2, -paddef.Drill[1] / 2, paddef.Drill[0] / 2, paddef.Drill[1] / 2), radius, radius);
                        path1.Path.AddPath(path2);
                    }

                    // A drilled pad with no shapes at all gets a drill circle on
                    // MechanicalLayer12. It also gets filled mask circles on both sides, with a
                    // radius 2.95 larger than the drill's. Only Drill[0] sets the size.
                    if (paddef.Graphs.Count == 0)
                    {
                        PcbPathData path1 = new PcbPathData();
                        path1.Layer = "MechanicalLayer12";
                        path1.Path.AddCircle(0, 0, paddef.Drill[0] / 2);
                        paddef.Graphs.Add(path1);

                        path1 = new PcbPathData();
                        path1.Layer = "TopSolderMask";
                        path1.Path.AddCircle(0, 0, paddef.Drill[0] / 2 + 5.9f / 2);
                        path1.IsFill = true;
                        paddef.Graphs.Add(path1);

                        path1 = new PcbPathData();
                        path1.Layer = "BottomSolderMask";
                        path1.Path.AddCircle(0, 0, paddef.Drill[0] / 2 + 5.9f / 2);
                        path1.IsFill = true;
                        paddef.Graphs.Add(path1);
                    }
                }

                // 将焊盘图形复制到使用该焊盘的封装管脚
                foreach (var symbol in pcbData.Symbols)
                {
                    // Every pin whose PadName matches gets its own copy of every pad shape,
                    // including those added above, so this step has to follow them.
                    foreach (var pin in symbol.Pins.FindAll(candidate => candidate.PadName == paddef.PadName))
                    {
                        foreach (var graph in paddef.Graphs)
                        {
                            string layer = graph.Layer;
                            if (symbol.IsMirror)
                            {
                                // For a mirrored footprint, the layer is swapped with the one at
                                // the opposite end of the layers whose names contain "Layer",
                                // leaving out MultiLayer. With the default stack, TopLayer (index
                                // 0) becomes BottomLayer (index 3) and MidLayer1 becomes
                                // MidLayer2. Mask and paste layers are not in that list, so they
                                // keep their names.
                                var layers = pcbData.Layers.FindAll(pcbLayer => pcbLayer.Name.Contains("Layer") && pcbLayer.Name != "MultiLayer");
                                int index = layers.FindIndex(pcbLayer => pcbLayer.Name == graph.Layer);
                                if (index != -1) layer = layers[layers.Count - 1 - index].Name;
                            }

                            // The copy gets the mirror flag, the pin rotation and the pin
                            // position, and the chosen layer is set afterwards.
                            var pinPath = new PcbPathData(graph, symbol.IsMirror, pin.Rot, pin.XY);
                            pinPath.Layer = layer;
                            pin.Graphs.Add(pinPath);
                        }
                    }
                }

                // 将焊盘图形复制到使用该焊盘的过孔
                foreach (var via in pcbData.Vias.FindAll(candidate => candidate.PadName == paddef.PadName))
                {
                    foreach (var graph in paddef.Graphs)
                    {
                        // Via copies are never mirrored or rotated, only moved to the via's
                        // position.
                        via.Graphs.Add(new PcbPathData(graph, false, 0, via.XY));
                    }
                }
            });

            // 创建封装形状树结构，加快索引
            foreach (var symbol in pcbData.Symbols)
            {
                SKRect rect = symbol.Bbox;

                // Footprints with an empty bounding box are left out of the tree, so an area
                // search never returns them. The last two Rectangle arguments are 0.
                if (!rect.IsEmpty) pcbData.SymbolsTree.Add(new Rectangle(rect.Left, rect.Top, rect.Right, rect.Bottom, 0, 0), symbol);
            }
            // 创建过孔坐标树结构
            foreach (var via in pcbData.Vias)
            {
                SKRect rect = via.Bbox;
                if (!rect.IsEmpty) pcbData.ViasTree.Add(new Rectangle(rect.Left, rect.Top, rect.Right, rect.Bottom, 0, 0), via);
            }
        }

        /// <summary>
        /// Names the first field of a shape string. Enum.Parse is case-sensitive and throws on any
        /// name not listed here.
        /// </summary>
        enum PathType
        {
            Shape,
            Path,
            Poly,
            Oval,
            Oblong,
            Rec,
            Circle,
            Text,
            Arc,
            Pic
        }

        /// <summary>
        /// 处理DSN文件中特殊数据格式
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Rot"></param>
        /// <param name="XY"></param>
        /// <returns></returns>
        public static SKPath GetGraphFromData(string Data, float Rot, SKPoint XY)
        {
            // EvenOdd fill lets nested contours, such as the inside of a letter O, cut holes.
            var path = new SKPath() { FillType = SKPathFillType.EvenOdd };

            // fields[0] picks the shape type. The remaining fields are read in the order each case
            // below expects.
            var fields = Data.Split('~');

            switch (Enum.Parse(typeof(PathType), fields[0]))
            {
                //picture
                case PathType.Pic:

                    // Pic yields an empty path, which is still rotated and moved.
                    break;

                case PathType.Shape:
                case PathType.Path:
                case PathType.Poly:
                    // If ParseSvgPathData cannot read the data it returns null, and path stays
                    // empty.
                    SKPath svgPath = SKPath.ParseSvgPathData(fields[1]);
                    if (svgPath != null) path.AddPath(svgPath);
                    break;

                //椭圆
                case PathType.Oval:
                    // Fields 1 and 2 are the full width and height. "Oval~20~10" spans −10..10 by
                    // −5..5.
                    path.AddOval(new SKRect(-float.Parse(fields[1]) / 2, -float.Parse(fields[2]) / 2, float.Parse(fields[1]) / 2, float.Parse(fields[2]) / 2));
                    break;

                case PathType.Oblong:
                    //圆角矩形
                    float radius = Math.Min(float.Parse(fields[1]), float.Parse(fields[2])) / 2;
                    // The radius is half the shorter side, giving a stadium shape. "Oblong~40~20"
                    // has radius 10.
                    path.AddRoundRect(new SKRect(-float.Parse(fields[1]) / 2, -float.Parse(fields[2]) / 2, float.Parse(fields[1]) / 2, float.Parse(fields[2]) / 2), radius, radius);
                    break;

                //矩形
                case PathType.Rec:
                    //圆角矩形
                    if (fields.Length > 4)
                    {
                        // With five or more fields, fields 3 and 4 give separate x and y corner
                        // radii. Otherwise field 3 serves for both, so a Rec string needs at least
                        // four fields.
                        path.AddRoundRect(new SKRect(-float.Parse(fields[1]) / 2, -float.Parse(fields[2]) / 2, float.Parse(fields[1]) / 2, float.Parse(fields[2]) / 2), float.Parse(fields[3]), float.Parse(fields[4]));
                    }
                    else
                    {
                        path.AddRoundRect(new SKRect(-float.Parse(fields[1]) / 2, -float.Parse(fields[2]) / 2, float.Parse(fields[1]) / 2, float.Parse(fields[2]) / 2), float.Parse(fields[3]), float.Parse(fields[3]));
                    }
                    break;

                //弧形线
                case PathType.Arc:
                    // Fields 3 and 4 are the start angle and sweep in degrees, on an oval centred
                    // on the origin.
                    path.AddArc(new SKRect(-float.Parse(fields[1]) / 2, -float.Parse(fields[2]) / 2, float.Parse(fields[1]) / 2, float.Parse(fields[2]) / 2), float.Parse(fields[3]), float.Parse(fields[4]));
                    break;

                //圆形
                case PathType.Circle:
                    // Unlike Oval and Oblong, Circle's field 1 is a radius, not a full size.
                    path.AddCircle(0, 0, float.Parse(fields[1]));
                    break;

                //文本
                case PathType.Text:
                    using (SKPaint paint = new SKPaint())
                    {
                        paint.StrokeWidth = 0;
                        paint.IsStroke = false;
                        // For text, field 1 is the alignment, field 2 the size, field 3 a boolean
                        // flag and field 4 the text.
                        paint.TextSize = float.Parse(fields[2]);
                        // The negative scale mirrors each glyph left to right before the half turn
                        // below.
                        paint.TextScaleX = -1;
                        paint.Typeface = SKTypeface.FromFamilyName("楷书体");

                        // The data is split again with a limit of five, so a '~' inside the text
                        // stays whole in fields[4].
                        fields = Data.Split(new char[] { '~' }, 5);
                        // Empty lines are dropped, so blank lines add no vertical space.
                        string[] lines = fields[4].Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        float offset_y = 0;

                        foreach (var line in lines)
                        {
                            SKPath linePath = new SKPath();
                            // A line whose GetTextPath returns null is skipped and does not move
                            // offset_y.
                            if (paint.GetTextPath(line, 0, 0) != null)
                            {
                                // Any alignment other than LEFT, MIDDLE or RIGHT leaves linePath
                                // empty, but offset_y still moves for that line.
                                switch (fields[1].ToUpper())
                                {
                                    //左中右
                                    case "LEFT":
                                        linePath.AddPath(paint.GetTextPath(line, 0, offset_y));
                                        break;

                                    case "MIDDLE":
                                        // MIDDLE starts the line half its measured width left of
                                        // 0. RIGHT starts it a full width left, so the line ends
                                        // at 0.
                                        linePath.AddPath(paint.GetTextPath(line, -paint.MeasureText(line) / 2, offset_y));
                                        break;

                                    case "RIGHT":
                                        linePath.AddPath(paint.GetTextPath(line, -paint.MeasureText(line), offset_y));
                                        break;
                                }
                                // The half turn centres on this line's baseline, so each line keeps
                                // its place; the whole block is turned by Rot below.
                                linePath.Transform(SKMatrix.CreateRotationDegrees(180, 0, offset_y));
                                // When field 3 reads true, the line is mirrored again about x = 0.
                                // bool.Parse throws on anything other than true or false.
                                if (bool.Parse(fields[3]))
                                {
                                    linePath.Transform(SKMatrix.CreateScale(-1, 1, 0, offset_y));
                                }
                                // Baselines step down by the text size. With size 10, the lines
                                // sit at 0, −10 and −20.
                                offset_y -= paint.TextSize;
                                path.AddPath(linePath);
                            }

                        }
                    }
                    break;
            }

            // Rot turns the whole shape, text included, once.
            path.Transform(SKMatrix.CreateRotationDegrees(Rot));
            // The offset comes after the rotation, so the shape turns about its own origin and
            // then moves to XY.
            path.Offset(XY);

            return path;
        }

        /// <summary>
        /// 搜索立创元器件值和封装名
        /// </summary>
        /// <param name="argument">查询参数,可以是型号，也可以是封装名</param>
        /// <returns>返回的数组：型号，封装</returns>
        public static LCEDAPart SearchPart(string argument)
        {
            // An environment variable, when set, replaces the default search address.
            string url = Environment.GetEnvironmentVariable("EDA_PART_SEARCH_ADDRESS") ?? "https://c.szlcsc.com/products/search.html";

            // The body is a JSON object with a single symbol field holding the argument.
            string postData = JsonConvert.SerializeObject(new { symbol = argument });
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.KeepAlive = false;
                // The timeout is 10000 ms, so a call waits at most 10 seconds for the response.
                request.Timeout = 10000;
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";

                byte[] body = Encoding.UTF8.GetBytes(postData);
                int bodyLength = body.Length;
                // ContentLength is set before the request stream is opened, because HttpWebRequest
                // rejects changes to it once the request has started.
                request.ContentLength = bodyLength;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, bodyLength);
                }

                // The whole response body is read as UTF-8 and deserialized into LCEDAPart.
                using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                {
                    return JsonConvert.DeserializeObject<LCEDAPart>(reader.ReadToEnd());
                }
            }
            catch (Exception)
            {
                // Any failure shows a message box and returns null. This covers network errors,
                // timeouts, error statuses (which GetResponse raises as WebException) and
                // unreadable JSON. Callers have to check for null.
                MessageBox.Show("查询元器件失败，请检查网络连接，或者稍后重试。", "DranoTro", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
        }

        /// <summary>
        /// There is no exception handling here. Network errors, a missing "result" member and bad
        /// JSON all reach the caller.
        /// </summary>
        public static LCEDASchAndPCBPackageDatas GetComponentsFromId(string uuid)
        {
            // The uuid is appended with no separator, so the base address has to supply the
            // trailing slash. An environment variable can replace the default.
            string url = (Environment.GetEnvironmentVariable("EDA_COMPONENTS_ADDRESS") ?? "https://pro.lceda.cn/api/components/") + uuid;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Timeout = 10000;
            request.Method = "GET";
            request.ContentType = "application/json;charset=UTF-8";

            using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("UTF-8")))
            {
                //从得到的JSON中提取SCH和PCB数据
                JObject json = JObject.Parse(reader.ReadToEnd());

                // Only the "result" member of the response is deserialized. The rest of the JSON
                // is ignored.
                LCEDASchAndPCBPackageDatas component = JsonConvert.DeserializeObject<LCEDASchAndPCBPackageDatas>(json["result"].ToString());
                // A component with no subparts gets one subpart holding its own dataStr, so
                // callers can always iterate subparts.
                if (component.subparts == null || component.subparts.Count == 0)
                {
                    LCEDAPartParent_tag subpart = new LCEDAPartParent_tag();
                    subpart.dataStr = component.dataStr;
                    component.subparts = new List<LCEDAPartParent_tag>();
                    component.subparts.Add(subpart);
                }
                return component;
            }
        }
    }
}
