using System;
using System.Collections.Generic;
using DranoTro.Model;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System.Drawing;

namespace DranoTro
{
    public static partial class DsnGlobal
    {

        /// <summary>
        /// Builds one library entry and one page per subpart, so Libs and Pages stay index-aligned
        /// and each lib's PartIndex equals its position j. Shape coordinates are made relative to
        /// the subpart's head origin, with Y flipped so that up is positive.
        /// </summary>
        public static SchProject ShowLCSchSymbol(LCEDASchAndPCBPackageDatas Parts)
        {
            Random ran = new Random();
            // Field-name table per shape tag: the Nth '~'-separated field of a shape string is
            // stored under the Nth name here. Empty names are placeholders that keep later fields
            // at their position; repeated empty names overwrite each other, so those fields are
            // discarded. Field 0 is the tag, so each list starts with an empty name.
            string lcschjsonfile = @"{'A': ['', 'cx', 'cy', 'points', 'color', 'linewidth', 'linetype', 'filltype', '', '', '', 'visible', 'fillcolor'], 'E': ['', 'cx', 'cy', 'radiusx', 'radiusy', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype', '', 'visible'], 'P': ['', 'pinnum', '', '', '', '', 'type', '', 'pos', 'line', 'circle', 'line2'], 'R': ['', 'x', 'y', 'width', 'height', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype', '', 'visible'], 'PL': ['', 'points', '', '', '', 'color', '', 'filltype', 'fillcolor'], 'PG': ['', 'points', '', '', '', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype'], 'T': ['', 'x', 'y', 'rotation', 'anchor', 'fontsize', 'content', 'unknow', '', 'fontfamily', '', 'visible', 'linecolor', 'bold', 'italic', 'isinput', 'isoutput', 'isgroundsymbol', 'refpindot'], 'L': ['', 'x1', 'y1', 'x2', 'y2', 'linecolor', 'linewidth', 'linetype'], 'SG': ['', 'filltype', 'linecolor', 'linewidth', '', '', '', '', '', '', 'visible', 'points', 'fillcolor'], 'AL': ['', 'points', '', '', '', 'linecolor', 'linewidth', '', 'filltype', 'fillcolor'], 'PT': ['', 'points'], 'PI': ['', 'points'], 'I': ['', 'x1', 'y1', 'x2', 'y2', 'rotation', 'fileid', 'visible', '', 'width', 'height', 'title', 'href', 'embedFileId']}";
            JObject datas = JObject.Parse(lcschjsonfile);
            SchProject datalist = new SchProject();

            for (int j = 0; j < Parts.subparts.Count; j++)
            {
                LCEDAPartParent_tag item1 = Parts.subparts[j];
                JObject lineInfo;
                RectangleF boundrect = GetBBox(item1.dataStr);
                SchPartLibData schpartlib = new SchPartLibData();
                // Width and height come from the bound box minus its X and Y and are truncated to
                // whole units; the box itself is always anchored at 0,0.
                schpartlib.BoundingBox = new float[] { 0, 0, (int)(boundrect.Width - boundrect.X), (int)(boundrect.Height - boundrect.Y) };
                datalist.Libs.Add(schpartlib);
                schpartlib.Value = item1.dataStr.head.c_para.name;
                schpartlib.PackageName = Parts.title;
                schpartlib.PartPrefix = item1.dataStr.head.c_para.pre;
                schpartlib.PartIndex = j;
                // Dots in the package name become underscores, matching the footprint names
                // produced by GetLCPCBSymData, which rewrites its title the same way.
                schpartlib.PCB_Footprint = item1.dataStr.head.c_para.package.Replace('.', '_');

                //输入元件类型
                schpartlib.Type = "package";
                //放个page,暗藏玄机

                SchPageData pagedata = new SchPageData();
                datalist.Pages.Add(pagedata);

                SchPartData schpart = new SchPartData();
                // A new float[2] is zero-filled, so the placed part sits at 0,0 on its page.
                schpart.StartPoint = new float[2];//设置起始点
                schpart.Propertys.Package = schpartlib.PackageName;
                schpart.Propertys.PartIndex = schpartlib.PartIndex;
                schpart.PartType = "package";
                pagedata.Parts.Add(schpart);
                float[] originpoint = new float[] { item1.dataStr.head.x, item1.dataStr.head.y };

                foreach (string item in item1.dataStr.shape)
                {
                    string[] conStrs = item.Split('~');

                    // A backslash marks a shape holding nested sub-elements. Such strings are
                    // split on '^' instead, but the tag lookup below still uses the first '~'
                    // field.
                    if (item.Contains("\\"))
                    {
                        conStrs = item.Split('^');//处理\子元素,形如E\e76\ 
                    }
                    lineInfo = new JObject();

                    //allInfo IID=lineinfo ,ALLjarry=Attrname to jarry[element]
                    JArray allInfo = (JArray)datas[item.Split('~')[0]];
                    // Tags with no entry in the table give null and are skipped without producing
                    // any output.
                    if (allInfo != null)
                    {
                        // datas[原理图图元的element属性]=E
                        // lineInfo[原理图图元element的一元一对应的属性名]  =属性值， 
                        for (int i = 0; i < allInfo.Count; i++)
                        {
                            // When a shape string has fewer fields than the table names, the
                            // missing names get an empty string, so every key exists. A later
                            // float cast on one of those empty values will throw.
                            if (conStrs.Length <= i)
                            {
                                lineInfo[(string)allInfo[i]] = string.Empty;
                            }
                            else
                            {
                                //allInfo[i]取属性转字符,获得第一个附加数据
                                lineInfo[(string)allInfo[i]] = conStrs[i];
                            }
                        }
                        switch (item.Split('~')[0])
                        {
                            case "R":

                                SchBoxGraph boxinfo = new SchBoxGraph();
                                boxinfo.PartType = "rect";
                                // Y is flipped: source Y grows downward and the model's grows
                                // upward. The rectangle therefore extends from the start point
                                // downward by its height. For example, origin (400,300) with
                                // x=410, y=290, w=20, h=10 gives start (10,10) and end (30,0).
                                boxinfo.StartPoint = new float[]
                                {
                                    (float)lineInfo["x"] - originpoint[0],
                                    originpoint[1] - (float)lineInfo["y"]
                                };
                                boxinfo.EndPoint = new float[]
                                {
                                    boxinfo.StartPoint[0]+ (float)lineInfo["width"],
                                    boxinfo.StartPoint[1]-(float)lineInfo["height"]
                                };

                                schpartlib.Datas.Add(boxinfo);
                                break;
                            case "E":

                                SchEllipseGraph circle = new SchEllipseGraph();
                                circle.PartType = "ellipse";
                                // The values hold full diameters despite their names. The start
                                // point is centre minus half a diameter, and the end point adds
                                // the full diameter.
                                float radiusx = (float)lineInfo["radiusx"] * 2;
                                float radiusy = (float)lineInfo["radiusy"] * 2;

                                circle.LineWidth = (int)lineInfo["linewidth"];
                                circle.StartPoint = new float[]
                                {
                                    (float)lineInfo["cx"] - originpoint[0]-radiusx/2,
                                    originpoint[1] - (float)lineInfo["cy"]-radiusy/2
                                };
                                circle.EndPoint = new float[]
                                {
                                    circle.StartPoint[0]+radiusx,
                                    circle.StartPoint[1]+radiusy
                                };

                                schpartlib.Datas.Add(circle);
                                break;
                            case "P":
                                SchLibPinGraph libpin = new SchLibPinGraph();
                                libpin.PartType = "pin";

                                libpin.PinType = "LINE";
                                // The pos value was stored from a '^'-split string, so it still
                                // holds its own '~' fields; field 6 is the rotation, and an empty
                                // value means 0.
                                if (((string)lineInfo["pos"]).Split('~')[6] == string.Empty)
                                {
                                    libpin.Rotation = 0;
                                }
                                else
                                {
                                    libpin.Rotation = int.Parse(((string)lineInfo["pos"]).Split('~')[6]);
                                }

                                string[] point = ((string)lineInfo["line"]).Split('~');
                                // The pin start point is the point where the pin joins the body.
                                // Its length and direction come from the line2 path below.
                                libpin.StartPoint = new float[] {
                                   float.Parse( point[0] )- originpoint[0],
                                   originpoint[1]-float.Parse( point[1] ),

                                 };
                                var path = SKPath.ParseSvgPathData(lineInfo["line2"].ToString().Split('~')[0]);

                                // Decides which end of the line2 path is the free end. If line2
                                // contains the start point, written with spaces or with commas,
                                // the path's last point is used; otherwise its first point is.
                                if (lineInfo["line2"].ToString().Contains(lineInfo["line"].ToString().Replace('~', ' ')) || lineInfo["line2"].ToString().Contains(lineInfo["line"].ToString().Replace('~', ',')))
                                {
                                    libpin.EndPoint = new float[] { path.LastPoint.X - originpoint[0], originpoint[1] - path.LastPoint.Y };
                                }
                                else
                                {
                                    libpin.EndPoint = new float[] { path.Points[0].X - originpoint[0], originpoint[1] - path.Points[0].Y };
                                }

                                // Pin number and pin name are both field 4 of their '~'-packed
                                // groups, and field 0 is "show" when they are visible. The
                                // visibility flags are set on the whole library entry, so the last
                                // pin read decides them.
                                libpin.PinNum = ((string)lineInfo["pinnum"]).Split('~')[4];
                                schpartlib.PinNameVisable = ((string)lineInfo["circle"]).Split('~')[0] == "show";
                                // The _GND and _PWR suffixes are removed from pin names.
                                libpin.PinName = ((string)lineInfo["circle"]).Split('~')[4].Replace("_GND", string.Empty).Replace("_PWR", string.Empty);
                                schpartlib.PinNumberVisable = ((string)lineInfo["pinnum"]).Split('~')[0] == "show";
                                schpartlib.Datas.Add(libpin);

                                break;
                            case "SG":
                            case "AL":
                                SchSvgGraph svggraph = new SchSvgGraph();
                                svggraph.PartType = "svg";
                                svggraph.Svg = "";


                                string[] Xys = lineInfo["points"].ToString().Split(' ');
                                // Pairs are read as x y; a trailing odd value is ignored. Each
                                // pair is shifted to the origin with Y flipped, and pairs are
                                // joined by commas.
                                for (int k = 0; k < Xys.Length / 2; k++)
                                {
                                    if (k != 0)
                                    {
                                        svggraph.Svg += ",";
                                    }
                                    svggraph.Svg += ((float.Parse(Xys[2 * k])) - originpoint[0]) + " " + (originpoint[1] - (float.Parse(Xys[2 * k + 1])));

                                }
                                // SG is closed with " z"; AL stays an open polyline.
                                if (item.Split('~')[0] == "SG")
                                {
                                    svggraph.Svg += " z";
                                }
                                schpartlib.Datas.Add(svggraph);
                                break;
                            case "L":
                                SchLineGraph line = new SchLineGraph();
                                line.PartType = "line";
                                line.StartPoint = new float[] {
                                    (float)lineInfo["x1"] - originpoint[0],
                                    originpoint[1]-(float)lineInfo["y1"]
                                };
                                line.EndPoint = new float[] {
                                    (float)lineInfo["x2"] - originpoint[0],
                                    originpoint[1]-(float)lineInfo["y2"]
                                };


                                schpartlib.Datas.Add(line);
                                break;
                            case "A":
                            case "PT":
                            case "PI":
                                SchSvgGraph svggraph2 = new SchSvgGraph();
                                svggraph2.PartType = "svg";
                                svggraph2.Svg = "";

                                // The path is split on command letters, so each piece holds only
                                // the numbers of one segment. The piece's length tells which
                                // command it was: 2 numbers mean a move or line point, 4 a
                                // two-point segment of which only the end is kept, 6 a curve
                                // emitted as three points, and 7 an arc.
                                string[] stringno = ((string)lineInfo["points"]).ToString().Split(new string[] { "M", "L", "C", "A", "Z" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item3 in stringno)
                                {
                                    if (item3 != string.Empty)
                                    {
                                        List<string> ab = new List<string>();
                                        string[] strxy = item3.Split(' ', ',');
                                        foreach (string item5 in strxy)
                                        {
                                            if (item5 != string.Empty)
                                            {
                                                ab.Add(item5);
                                            }
                                        }
                                        if (ab.Count == 2)
                                        {
                                            if (svggraph2.Svg != "")
                                            {
                                                svggraph2.Svg += ",";
                                            }
                                            svggraph2.Svg += ((float.Parse(ab[0])) - originpoint[0]) + "," + (originpoint[1] - (float.Parse(ab[1])));
                                        }
                                        else if (ab.Count == 4)
                                        {
                                            if (svggraph2.Svg != "")
                                            {
                                                svggraph2.Svg += ",";
                                            }
                                            svggraph2.Svg += ((float.Parse(ab[2])) - originpoint[0]) + "," + (originpoint[1] - (float.Parse(ab[3])));
                                        }
                                        else if (ab.Count == 6)
                                        {
                                            svggraph2.Svg += "M" + ((float.Parse(ab[0])) - originpoint[0]) + " " + (originpoint[1] - (float.Parse(ab[1]))) + "," + ((float.Parse(ab[2])) - originpoint[0]) + " " + (originpoint[1] - (float.Parse(ab[3]))) + "," + ((float.Parse(ab[4])) - originpoint[0]) + " " + (originpoint[1] - (float.Parse(ab[5])));

                                        }
                                        else if (ab.Count == 7)
                                        {

                                            // Arc radii, rotation and the large-arc flag are
                                            // copied unchanged. The sweep flag is inverted (0
                                            // becomes 1, 1 becomes 0) because flipping Y reverses
                                            // the turning direction. The end point is shifted and
                                            // flipped like the other points.
                                            svggraph2.Svg += "A" + (float.Parse(ab[0])) + "," + (float.Parse(ab[1])) + "," + ab[2] + "," + ab[3] + "," + Math.Abs(int.Parse(ab[4]) - 1) + "," + ((float.Parse(ab[5])) - originpoint[0]) + "," + (originpoint[1] - (float.Parse(ab[6])));
                                        }
                                    }
                                }
                                // Only a lowercase z is detected. An uppercase Z was removed by
                                // the split but does not close the path here.
                                if (((string)lineInfo["points"]).Contains("z"))
                                {
                                    svggraph2.Svg += " z";
                                }
                                schpartlib.Datas.Add(svggraph2);
                                break;
                        }

                    }

                }
            }

            return datalist;
        }

        /// <summary>
        /// Builds one footprint symbol named after the package title with dots turned into
        /// underscores. Source units are multiplied by 10, then made relative to the head origin
        /// with Y flipped. Pad definitions are shared across pins by name, so identical pads are
        /// stored only once.
        /// </summary>
        public static PcbData GetLCPCBSymData(LCEDASchAndPCBPackageDatas obj)
        {
            var symbol = new PcbData();

            //创建LC的pcbsymbol数据类型
            //查询pcbsym库名此处命名为当前加载package的名称
            var pcbsym = new PcbSymbolData();
            symbol.Symbols.Add(pcbsym);
            pcbsym.Name = obj.LCPCBPackageData.title.Replace('.', '_');
             
            //生成字典接受json字符串，查对应属性
            string pcbjsonfile = "{'TRACK': ['type', '', '', 'net', 'layer', 'linewidth', 'PointsList', 'Not_Value'], 'PAD': ['type', 'shape', 'centerX', 'centerY', 'width', 'height', 'layer', 'net', 'number', 'holeradius', 'points', 'rotation', 'id', 'holelength', 'holepointy'], 'ARC': ['type', 'id', 'net', 'layer', 'linewidth', 'start', 'arc', 'end'], 'VIA': ['type', 'x', 'y', 'holeradius', 'radf', 'designrule', '', 'plated'], 'text': ['type', 'x', 'y', 'rotation', 'numbervisible', 'numbersize', 'strwidth', 'layer', 'net', 'Num', 'Size', 'linewidth', 'TextDefine', 'nvisiable'], 'svg': ['type', 'id', 'layer', 'width', 'points'], 'SOLIDREGION': ['type', 'layer', 'points'], 'rect': ['type', 'layer', 'x', 'y', 'width', 'height']}";
            //创建jarray对象，jobject封装字符串
            JObject datas = JObject.Parse(pcbjsonfile);

            //创建设备原点坐标
            SKPoint pcborigin = new SKPoint(obj.LCPCBPackageData.dataStr.head.x * 10, obj.LCPCBPackageData.dataStr.head.y * 10);

            foreach (string item in obj.LCPCBPackageData.dataStr.shape)
            {
                JObject lineInfo;
                //conStrs数组
                string[] conStrs;
                conStrs = item.Split('~');
                // Tags with no entry in the table are skipped.
                if (datas[conStrs[0]] != null)
                {
                    lineInfo = new JObject();

                    //填充数据结构体 concStrs[pcbjsonfile的元素名取第一个拆分item得到的字符串数组]
                    for (int i = 0; i < ((JArray)datas[conStrs[0]]).Count; i++)
                    {
                        if (conStrs.Length <= i)
                        {
                            lineInfo[(string)((JArray)datas[conStrs[0]])[i]] = string.Empty;

                        }
                        else
                        {
                            lineInfo[(string)((JArray)datas[conStrs[0]])[i]] = conStrs[i];
                        }

                    }
                    string layer = string.Empty;
                    // Only shapes with a "layer" field get their layer resolved here. Enum.Parse
                    // turns a numeric layer id into its enum name and throws for a value it cannot
                    // parse. An id with no named member stays numeric, and the next check skips
                    // that shape.
                    if (lineInfo["layer"] != null)
                    {
                        layer = System.Enum.Parse(typeof(LCLayers), (string)lineInfo["layer"]).ToString();
                    }
                    if (!Int32.TryParse(layer, out _))
                    {
                        switch (lineInfo["type"].ToString())
                        {
                            case "PAD":
                                {
                                    float x = (float)lineInfo["centerX"] * 10;
                                    float y = (float)lineInfo["centerY"] * 10;
                                    float w = (float)lineInfo["width"] * 10;
                                    float h = (float)lineInfo["height"] * 10;

                                    PcbPaddefData paddef = new PcbPaddefData();
                                    PcbPathData pathData;
                                    //添加一个新数据结构
                                    var pin = new PcbPinViaData();
                                    pcbsym.Pins.Add(pin);
                                    //导入pin名
                                    pin.PinNum = (string)lineInfo["number"];
                                    pin.XY = new float[]
                                    {
                                           x-pcborigin.X,
                                        pcborigin.Y-y
                                    };
                                    //导入基础旋转
                                    pin.Rot = (float)lineInfo["rotation"];


                                    // An empty hole radius defaults to 0.2 source units, which is
                                    // 2 after scaling. That is above the 0.1 threshold, so the pad
                                    // still gets a drill size.
                                    if (lineInfo["holeradius"].ToString() == string.Empty)
                                    {
                                        lineInfo["holeradius"] = 2f / 10;
                                    }

                                    if (lineInfo["holelength"].ToString() == string.Empty)
                                    {
                                        lineInfo["holelength"] = 0f;
                                    }
                                    if (lineInfo["holepointy"].ToString() == string.Empty)
                                    {
                                        lineInfo["holepointy"] = 0f;
                                    }

                                    // Every dimension grows by twice the hole radius, and twice
                                    // the hole length for the other size, after scaling by 10. For
                                    // example, w=16 with radius 0.2 gives 16+4=20.
                                    paddef.DSold = new float[] { w + (float)lineInfo["holeradius"] * 10 * 2, h + (float)lineInfo["holeradius"] * 10 * 2 };
                                    paddef.DPast = new float[] { w + (float)lineInfo["holelength"] * 10 * 2, h + (float)lineInfo["holelength"] * 10 * 2 };
                                    // A radius of 0.1 source units or less is treated as having no
                                    // hole, so the pad gets no drill.
                                    if ((float)lineInfo["holeradius"] > 0.1)
                                    {
                                        paddef.Drill = new float[] { (float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holeradius"] * 10 * 2 };
                                    }

                                    // Slotted holes use the diameter and the slot length as the
                                    // two drill sizes. The longer size follows the pad's longer
                                    // side, so the slot lies along the pad.
                                    if ((float)lineInfo["holelength"] > 0 && (float)lineInfo["holeradius"] > 0.1)
                                    {
                                        float minxy = Math.Min((float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holelength"] * 10);
                                        float maxxy = Math.Max((float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holelength"] * 10);
                                        if (w > h)
                                        {
                                            paddef.Drill = new float[] { maxxy, minxy };
                                        }
                                        else
                                        {
                                            paddef.Drill = new float[] { minxy, maxxy };
                                        }
                                    }
                                    if (paddef.DSold[0] <= 0)
                                    {
                                        paddef.DSold = null;
                                    }
                                    // A pad that has a drill gets no DPast. A size of zero or less
                                    // also means no DSold or no DPast.
                                    if (paddef.DPast[0] <= 0 || paddef.Drill != null)
                                    {
                                        paddef.DPast = null;
                                    }

                                    switch ((string)lineInfo["shape"])
                                    {
                                        case "ELLIPSE":
                                        case "OVAL":
                                            pathData = new PcbPathData();
                                            pathData.Layer = layer;
                                            // The pad name encodes its size and shape. For
                                            // example, w=h=16 gives "Circle_16", and 16 by 8.5
                                            // gives "Oval16x8_5". Dots become underscores, so
                                            // names stay valid identifiers.
                                            pathData.Data = $"E{w} {h}";
                                            if (w == h)
                                            {
                                                paddef.PadName = "Circle_" + w;
                                            }
                                            else
                                            {
                                                paddef.PadName = "Oval" + w + "x" + h;
                                            }
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;
                                            paddef.Graphs.Add(pathData);
                                            // If a pad definition with the same name already
                                            // exists, this one is dropped and the pin reuses the
                                            // existing one. The first pad's DSold, DPast and Drill
                                            // are kept even when later pads with the same name
                                            // differ.
                                            if (symbol.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                symbol.Paddefs.Add(paddef);
                                            }
                                            break;
                                        case "RECT":
                                            pathData = new PcbPathData();
                                            pathData.Layer = layer;
                                            // Rectangular pad outline, w by h, centred on the pad.
                                            pathData.Data = $"M{-w / 2},{-h / 2} L{w / 2},{-h / 2} L{w / 2},{h / 2} L{-w / 2},{h / 2} Z";
                                            if (w == h)
                                            {
                                                paddef.PadName = "Rect_" + w.ToString();
                                            }
                                            else
                                            {
                                                paddef.PadName = "Rect" + w.ToString() + "x" + h.ToString();
                                            }
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;
                                            paddef.Graphs.Add(pathData);
                                            if (symbol.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                symbol.Paddefs.Add(paddef);
                                            }
                                            break;
                                        case "NGON":
                                            string[] xys = ((string)lineInfo["points"]).Split(' ');
                                            string pathd = "";
                                            for (int k = 0; k < xys.Length / 2; k++)
                                            {
                                                if (k != 0)
                                                {
                                                    pathd += ",";
                                                }
                                                // Polygon points are taken relative to the pad
                                                // centre, not the part origin, with Y flipped and
                                                // scaled. Pin.Rot is cleared because the points are
                                                // already in their rotated position.
                                                pathd += ((float.Parse(xys[k * 2]) - (float)lineInfo["centerX"]) * 10) + " " + ((float)lineInfo["centerY"] - float.Parse(xys[k * 2 + 1])) * 10;

                                            }
                                            pathd += " z";
                                            pathData = new PcbPathData();
                                            pathData.Layer = layer;

                                            pin.Rot = 0;

                                            pathData.Data = $"M{pathd}";
                                            // The name and sizes come from the path's bounding
                                            // box. An empty hole radius was already replaced with
                                            // 0.2, so DSold grows by 4.
                                            paddef.PadName = "Polygon" + pathData.Path.Bounds.Width + "x" + pathData.Path.Bounds.Height;
                                            paddef.DSold = new float[] { pathData.Path.Bounds.Width + (float)lineInfo["holeradius"] * 10 * 2, pathData.Path.Bounds.Height + (float)lineInfo["holeradius"] * 10 * 2 };
                                            paddef.DPast = new float[] { pathData.Path.Bounds.Width + (float)lineInfo["holelength"] * 10 * 2, pathData.Path.Bounds.Height + (float)lineInfo["holelength"] * 10 * 2 };
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;

                                            paddef.Graphs.Add(pathData);

                                            if (symbol.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                symbol.Paddefs.Add(paddef);
                                            }
                                            else
                                            {
                                                // This repeats the test that just failed, so it is
                                                // always false here. Same-name polygon pads
                                                // therefore reuse the first definition.
                                                if (symbol.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                                {
                                                    paddef.PadName += "_No" + symbol.Paddefs.FindAll(d => d.PadName == paddef.PadName).Count;
                                                    symbol.Paddefs.Add(paddef);
                                                }
                                            }
                                            break;
                                    }

                                    break;
                                }
                            case "VIA":
                                var pinvia = new PcbPinViaData();

                                //创建新的paddef添加
                                pinvia.XY = new float[] {
                                    (float)lineInfo["x"]*10 - pcborigin .X,
                                    pcborigin.Y-(float)lineInfo["y"]*10
                                };

                                pcbsym.Pins.Add(pinvia);
                                PcbPaddefData paddef2 = new PcbPaddefData();
                                // The via drill is the diameter: radius times 10 times 2. The name
                                // embeds it, for example radius 0.3 gives "Vhole6".
                                paddef2.Drill = new float[] { (float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holeradius"] * 10 * 2 };
                                paddef2.PadName = "Vhole" + paddef2.Drill[0];
                                paddef2.PadName = paddef2.PadName.Replace('.', '_');
                                pinvia.PadName = paddef2.PadName;
                                if (symbol.Paddefs.Find(d => d.PadName == paddef2.PadName) == null)
                                {
                                    symbol.Paddefs.Add(paddef2);
                                }

                                break;
                            case "TRACK":

                                // Track points are space-separated x y pairs, each scaled and
                                // shifted to the part origin with Y flipped. A trailing odd value
                                // is ignored.
                                string[] xys2 = ((string)lineInfo["PointsList"]).Split(' ');
                                string d2 = "";
                                for (int k = 0; k < xys2.Length / 2; k++)
                                {
                                    if (k != 0)
                                    {
                                        d2 += ",";
                                    }
                                    d2 += (float.Parse(xys2[k * 2]) * 10 - pcborigin.X) + " " + (pcborigin.Y - float.Parse(xys2[k * 2 + 1]) * 10);

                                }
                                var pathdata3 = new PcbPathData();
                                pathdata3.Layer = layer;
                                pathdata3.Data = "M" + d2;
                                pathdata3.Width = (float)lineInfo["linewidth"] * 10;
                                pcbsym.Children.Add(pathdata3);
                                break;
                            case "ARC":

                                // The start and end field values are used as single numbers for X
                                // and Y. The arc path stores only the value of the arc field as a
                                // Y offset.
                                float x3 = (float)lineInfo["start"] * 10;
                                float y3 = (float)lineInfo["end"] * 10;
                                var pathdata4 = new PcbPathData();
                                pathdata4.Layer = layer;
                                pathdata4.XY = new float[] { x3 - pcborigin.X, pcborigin.Y - y3 };
                                pathdata4.Data = "M0," + ((float)lineInfo["arc"]) * 10;
                                pathdata4.Width = (float)lineInfo["linewidth"] * 10;
                                pcbsym.Children.Add(pathdata4);
                                break;
                            case "SOLIDREGION":
                            case "svg":
                                var svgpath = new PcbPathData();
                                pcbsym.Children.Add(svgpath);
                                string strpoints = "";
                                // Points are split on command letters as in the schematic version:
                                // 2 numbers form a point, 4 numbers form a segment whose start
                                // point is added only for the first piece, and 7 numbers form an
                                // arc with the sweep flag inverted because Y is flipped.
                                string[] svgpoint = ((string)lineInfo["points"]).Split(new string[] { "M", "L", "A", "Z" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item2 in svgpoint)
                                {
                                    string[] strxy = item2.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (strxy.Length == 2)
                                    {
                                        if (strpoints != string.Empty)
                                        {
                                            strpoints += ",";
                                        }
                                        strpoints += ((float.Parse(strxy[0])) * 10 - pcborigin.X) + "," + (pcborigin.Y - (float.Parse(strxy[1])) * 10);
                                    }
                                    else if (strxy.Length == 4)
                                    {
                                        if (strpoints == string.Empty)
                                        {
                                            strpoints += ((float.Parse(strxy[0])) * 10 - pcborigin.X) + "," + (pcborigin.Y - (float.Parse(strxy[1])) * 10);
                                        }
                                        strpoints += "," + ((float.Parse(strxy[2])) * 10 - pcborigin.X) + "," + (pcborigin.Y - (float.Parse(strxy[3])) * 10);
                                    }
                                    else if (strxy.Length == 7)
                                    {
                                        strpoints += "A" + (float.Parse(strxy[0])) * 10 + "," + (float.Parse(strxy[1])) * 10 + "," + strxy[2] + "," + strxy[3] + "," + Math.Abs(int.Parse(strxy[4]) - 1) + "," + ((float.Parse(strxy[5])) * 10 - pcborigin.X) + "," + (pcborigin.Y - (float.Parse(strxy[6])) * 10);
                                    }
                                }
                                if (lineInfo["width"] != null)
                                {
                                    svgpath.Width = (float)lineInfo["width"] * 10;
                                }
                                if (lineInfo["type"].ToString() == "svg")
                                {
                                    strpoints += " z";
                                    // Silkscreen outlines on the top layer are moved to
                                    // TopOverlay.
                                    if (lineInfo["id"].ToString() == "silkscreen" && layer.ToString() == "TopLayer")
                                    {
                                        //这部分导入丝印图层
                                        svgpath.Layer = "TopOverlay";
                                        svgpath.Data = "M" + strpoints;
                                    }
                                    else
                                    {
                                        //一般svg导入路径
                                        svgpath.Layer = layer;
                                        svgpath.Data = "M" + strpoints;
                                    }

                                }
                                else
                                {
                                    // A solid region stays open, with no " z" added.
                                    svgpath.Layer = layer;
                                    svgpath.Data = "M" + strpoints;
                                }
                                break;
                        }
                    }


                }

            }

            return symbol;

        }

    }
}
