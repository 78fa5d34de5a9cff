/*
 * Converts component data made of '~'-separated shape strings into the program's own schematic and
 * PCB models. ShowLCSchSymbol walks each subpart. For each one it builds a library entry and a
 * page holding a part that points back at that entry by package name and part index, then turns
 * rectangle, ellipse, pin, line and path shapes into graph objects. GetLCPCBSymData builds one
 * footprint symbol, turning pads and vias into pins that share pad definitions by name, and
 * tracks, arcs and paths into child paths. Both name each field through a per-tag JSON table,
 * rebase coordinates on the header origin and flip y by subtracting it from the origin's y.
 */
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
        /// Builds a SchProject that gets one SchPartLibData, one SchPageData and one SchPartData
        /// per subpart, added in subpart order. Every shape coordinate is rebased on the subpart
        /// header origin with y flipped: x becomes x - origin x and y becomes origin y - y. A shape
        /// whose tag is missing from the table, or listed in it but without a case in the switch
        /// (PL, PG, T, I), produces no graph.
        /// </summary>
        public static SchProject ShowLCSchSymbol(LCEDASchAndPCBPackageDatas component)
        {
            // Field-name table per shape tag: the Nth '~'-separated field of a shape string is
            // stored under the Nth name here. Empty names are placeholders that keep later fields
            // at their position; repeated empty names overwrite each other, so those fields are
            // discarded. Field 0 is the tag, so each list starts with an empty name.
            string fieldNamesJson = @"{'A': ['', 'cx', 'cy', 'points', 'color', 'linewidth', 'linetype', 'filltype', '', '', '', 'visible', 'fillcolor'], 'E': ['', 'cx', 'cy', 'radiusx', 'radiusy', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype', '', 'visible'], 'P': ['', 'pinnum', '', '', '', '', 'type', '', 'pos', 'line', 'circle', 'line2'], 'R': ['', 'x', 'y', 'width', 'height', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype', '', 'visible'], 'PL': ['', 'points', '', '', '', 'color', '', 'filltype', 'fillcolor'], 'PG': ['', 'points', '', '', '', 'linecolor', 'linewidth', 'linetype', 'fillcolor', 'filltype'], 'T': ['', 'x', 'y', 'rotation', 'anchor', 'fontsize', 'content', 'unknow', '', 'fontfamily', '', 'visible', 'linecolor', 'bold', 'italic', 'isinput', 'isoutput', 'isgroundsymbol', 'refpindot'], 'L': ['', 'x1', 'y1', 'x2', 'y2', 'linecolor', 'linewidth', 'linetype'], 'SG': ['', 'filltype', 'linecolor', 'linewidth', '', '', '', '', '', '', 'visible', 'points', 'fillcolor'], 'AL': ['', 'points', '', '', '', 'linecolor', 'linewidth', '', 'filltype', 'fillcolor'], 'PT': ['', 'points'], 'PI': ['', 'points'], 'I': ['', 'x1', 'y1', 'x2', 'y2', 'rotation', 'fileid', 'visible', '', 'width', 'height', 'title', 'href', 'embedFileId']}";
            // Json.NET accepts the single-quoted keys and strings, so the table parses into a
            // JObject whose values are string arrays indexed by tag.
            JObject fieldTable = JObject.Parse(fieldNamesJson);
            SchProject project = new SchProject();

            // j is used as PartIndex on both the lib and the part, which is what ties each part to
            // its library entry.
            for (int j = 0; j < component.subparts.Count; j++)
            {
                LCEDAPartParent_tag subpart = component.subparts[j];
                JObject lineInfo;
                // The bounding box keeps 0 for its first two entries, then the difference of Width
                // and X and of Height and Y from GetBBox, each truncated toward zero by the int
                // cast.
                RectangleF bounds = GetBBox(subpart.dataStr);
                SchPartLibData lib = new SchPartLibData();
                lib.BoundingBox = new float[] { 0, 0, (int)(bounds.Width - bounds.X), (int)(bounds.Height - bounds.Y) };
                project.Libs.Add(lib);
                lib.Value = subpart.dataStr.head.c_para.name;
                lib.PackageName = component.title;
                lib.PartPrefix = subpart.dataStr.head.c_para.pre;
                lib.PartIndex = j;
                // Dots in the package name become underscores, the same rewrite GetLCPCBSymData
                // applies to the footprint title and pad names.
                lib.PCB_Footprint = subpart.dataStr.head.c_para.package.Replace('.', '_');

                //输入元件类型
                lib.Type = "package";
                //放个page,暗藏玄机

                SchPageData page = new SchPageData();
                project.Pages.Add(page);

                SchPartData part = new SchPartData();
                // The part sits at (0,0), because all shape coordinates below are already made
                // relative to the header origin.
                part.StartPoint = new float[2];//设置起始点
                part.Propertys.Package = lib.PackageName;
                part.Propertys.PartIndex = lib.PartIndex;
                part.PartType = "package";
                page.Parts.Add(part);
                // Header origin used to rebase every shape of this subpart; its y is the value
                // other y values are subtracted from.
                float[] origin = new float[] { subpart.dataStr.head.x, subpart.dataStr.head.y };

                foreach (string shape in subpart.dataStr.shape)
                {
                    // Fields are normally split on '~'. A shape string holding a backslash is
                    // split on '^' instead, so each field value may itself contain '~'-separated
                    // parts; the pin case splits pos, line, pinnum and circle again on '~'.
                    string[] fieldValues = shape.Split('~');

                    if (shape.Contains("\\"))
                    {
                        fieldValues = shape.Split('^');//处理\子元素,形如E\e76\ 
                    }
                    lineInfo = new JObject();

                    //fieldNames IID=lineInfo ,ALLjarry=Attrname to jarry[element]
                    JArray fieldNames = (JArray)fieldTable[shape.Split('~')[0]];
                    if (fieldNames != null)
                    {
                        // fieldTable[原理图图元的element属性]=E
                        // lineInfo[原理图图元element的一元一对应的属性名]  =属性值， 
                        for (int i = 0; i < fieldNames.Count; i++)
                        {
                            // Missing trailing fields are stored as empty strings, so every name
                            // in the tag's list exists as a key in lineInfo.
                            if (fieldValues.Length <= i)
                            {
                                lineInfo[(string)fieldNames[i]] = string.Empty;
                            }
                            else
                            {
                                //fieldNames[i]取属性转字符,获得第一个附加数据
                                lineInfo[(string)fieldNames[i]] = fieldValues[i];
                            }
                        }
                        switch (shape.Split('~')[0])
                        {
                            case "R":

                                // Rectangle: the start corner is x,y rebased; the end corner adds
                                // width to x and subtracts height from the flipped y. With origin
                                // (0,0), x 10, y 20, width 30 and height 5, the box runs from
                                // (10,-20) to (40,-25).
                                SchBoxGraph box = new SchBoxGraph();
                                box.PartType = "rect";
                                box.StartPoint = new float[]
                                {
                                    (float)lineInfo["x"] - origin[0],
                                    origin[1] - (float)lineInfo["y"]
                                };
                                box.EndPoint = new float[]
                                {
                                    box.StartPoint[0]+ (float)lineInfo["width"],
                                    box.StartPoint[1]-(float)lineInfo["height"]
                                };

                                lib.Datas.Add(box);
                                break;
                            case "E":

                                SchEllipseGraph ellipse = new SchEllipseGraph();
                                ellipse.PartType = "ellipse";
                                // The values hold full diameters. The start
                                // point is centre minus half a diameter, and the end point adds
                                // the full diameter.
                                float diameterX = (float)lineInfo["radiusx"] * 2;
                                float diameterY = (float)lineInfo["radiusy"] * 2;

                                // The line width text is converted to int through the JToken cast.
                                ellipse.LineWidth = (int)lineInfo["linewidth"];
                                // Example with origin (0,0), cx 10, cy 20, radiusx 3 and radiusy
                                // 2: the diameters are 6 and 4, start is (7,-22) and end is
                                // (13,-18), a box centred on the flipped centre (10,-20).
                                ellipse.StartPoint = new float[]
                                {
                                    (float)lineInfo["cx"] - origin[0]-diameterX/2,
                                    origin[1] - (float)lineInfo["cy"]-diameterY/2
                                };
                                ellipse.EndPoint = new float[]
                                {
                                    ellipse.StartPoint[0]+diameterX,
                                    ellipse.StartPoint[1]+diameterY
                                };

                                lib.Datas.Add(ellipse);
                                break;
                            case "P":
                                SchLibPinGraph pin = new SchLibPinGraph();
                                pin.PartType = "pin";

                                // Every pin gets the LINE pin type; the type field read from the
                                // shape is not used here.
                                pin.PinType = "LINE";
                                // Element 6 of the '~'-split pos value holds the rotation; an
                                // empty element gives rotation 0, anything else must parse as an
                                // int.
                                if (((string)lineInfo["pos"]).Split('~')[6] == string.Empty)
                                {
                                    pin.Rotation = 0;
                                }
                                else
                                {
                                    pin.Rotation = int.Parse(((string)lineInfo["pos"]).Split('~')[6]);
                                }

                                // Elements 0 and 1 of the '~'-split line value give the pin's
                                // start point, which is rebased and y-flipped like every other
                                // coordinate.
                                string[] startXY = ((string)lineInfo["line"]).Split('~');
                                pin.StartPoint = new float[] {
                                   float.Parse( startXY[0] )- origin[0],
                                   origin[1]-float.Parse( startXY[1] ),

                                 };
                                // Only the text of line2 before its first '~' is handed to
                                // SkiaSharp as SVG path data.
                                var path = SKPath.ParseSvgPathData(lineInfo["line2"].ToString().Split('~')[0]);

                                // If line2 contains the start point written as 'x y' or 'x,y', the
                                // path is taken to run from the start point, so its last point is
                                // the far end; otherwise the first path point is used. Example:
                                // line '100~200' and line2 'M 100 200 h -10' match on '100 200',
                                // giving the end (90,200) before rebasing.
                                if (lineInfo["line2"].ToString().Contains(lineInfo["line"].ToString().Replace('~', ' ')) || lineInfo["line2"].ToString().Contains(lineInfo["line"].ToString().Replace('~', ',')))
                                {
                                    pin.EndPoint = new float[] { path.LastPoint.X - origin[0], origin[1] - path.LastPoint.Y };
                                }
                                else
                                {
                                    pin.EndPoint = new float[] { path.Points[0].X - origin[0], origin[1] - path.Points[0].Y };
                                }

                                // The pin number is element 4 of the '~'-split pinnum value, and
                                // element 0 of the same value equal to 'show' sets number
                                // visibility.
                                pin.PinNum = ((string)lineInfo["pinnum"]).Split('~')[4];
                                // Name and number visibility are stored on the lib, not on the
                                // pin, so each pin overwrites them and the last pin in shape order
                                // decides both.
                                lib.PinNameVisable = ((string)lineInfo["circle"]).Split('~')[0] == "show";
                                // The pin name is element 4 of the circle value with every '_GND'
                                // and '_PWR' substring removed, so 'VCC_PWR' becomes 'VCC'.
                                pin.PinName = ((string)lineInfo["circle"]).Split('~')[4].Replace("_GND", string.Empty).Replace("_PWR", string.Empty);
                                lib.PinNumberVisable = ((string)lineInfo["pinnum"]).Split('~')[0] == "show";
                                lib.Datas.Add(pin);

                                break;
                            case "SG":
                            case "AL":
                                // SG and AL become one svg graph whose text is 'x y' pairs joined
                                // by commas; only SG is closed with ' z'.
                                SchSvgGraph polyline = new SchSvgGraph();
                                polyline.PartType = "svg";
                                polyline.Svg = "";


                                string[] xys = lineInfo["points"].ToString().Split(' ');
                                // points is read as space-separated x y pairs, and an odd trailing
                                // token is dropped by the integer division. Example with origin
                                // (0,0): '10 20 30 40' gives '10 -20,30 -40'.
                                for (int k = 0; k < xys.Length / 2; k++)
                                {
                                    if (k != 0)
                                    {
                                        polyline.Svg += ",";
                                    }
                                    polyline.Svg += ((float.Parse(xys[2 * k])) - origin[0]) + " " + (origin[1] - (float.Parse(xys[2 * k + 1])));

                                }
                                if (shape.Split('~')[0] == "SG")
                                {
                                    polyline.Svg += " z";
                                }
                                lib.Datas.Add(polyline);
                                break;
                            case "L":
                                SchLineGraph line = new SchLineGraph();
                                line.PartType = "line";
                                line.StartPoint = new float[] {
                                    (float)lineInfo["x1"] - origin[0],
                                    origin[1]-(float)lineInfo["y1"]
                                };
                                line.EndPoint = new float[] {
                                    (float)lineInfo["x2"] - origin[0],
                                    origin[1]-(float)lineInfo["y2"]
                                };


                                lib.Datas.Add(line);
                                break;
                            case "A":
                            case "PT":
                            case "PI":
                                // A, PT and PI carry an SVG-like path in points. It is split on
                                // the uppercase commands M, L, C, A and Z, and each segment is
                                // rebuilt from how many numbers it holds, since the command letter
                                // itself is lost in the split.
                                SchSvgGraph svgPath = new SchSvgGraph();
                                svgPath.PartType = "svg";
                                svgPath.Svg = "";

                                string[] segments = ((string)lineInfo["points"]).Split(new string[] { "M", "L", "C", "A", "Z" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string segment in segments)
                                {
                                    if (segment != string.Empty)
                                    {
                                        List<string> numbers = new List<string>();
                                        // Tokens are split on spaces and commas and empty tokens
                                        // are dropped, so '10, 20' and '10 20' both give two
                                        // numbers.
                                        string[] tokens = segment.Split(' ', ',');
                                        foreach (string token in tokens)
                                        {
                                            if (token != string.Empty)
                                            {
                                                numbers.Add(token);
                                            }
                                        }
                                        // Two numbers form one point, written 'x,y' after rebasing
                                        // and flipping, with a comma before every point except the
                                        // first.
                                        if (numbers.Count == 2)
                                        {
                                            if (svgPath.Svg != "")
                                            {
                                                svgPath.Svg += ",";
                                            }
                                            svgPath.Svg += ((float.Parse(numbers[0])) - origin[0]) + "," + (origin[1] - (float.Parse(numbers[1])));
                                        }
                                        else if (numbers.Count == 4)
                                        {
                                            // With four numbers only the last pair is written, so
                                            // the first pair of such a segment does not reach the
                                            // output.
                                            if (svgPath.Svg != "")
                                            {
                                                svgPath.Svg += ",";
                                            }
                                            svgPath.Svg += ((float.Parse(numbers[2])) - origin[0]) + "," + (origin[1] - (float.Parse(numbers[3])));
                                        }
                                        else if (numbers.Count == 6)
                                        {
                                            // Six numbers, as in a cubic segment, are written as
                                            // 'M' followed by all three rebased points in 'x y'
                                            // form, with no comma before the 'M'.
                                            svgPath.Svg += "M" + ((float.Parse(numbers[0])) - origin[0]) + " " + (origin[1] - (float.Parse(numbers[1]))) + "," + ((float.Parse(numbers[2])) - origin[0]) + " " + (origin[1] - (float.Parse(numbers[3]))) + "," + ((float.Parse(numbers[4])) - origin[0]) + " " + (origin[1] - (float.Parse(numbers[5])));

                                        }
                                        else if (numbers.Count == 7)
                                        {

                                            // Seven numbers form an arc. Radii, rotation and
                                            // large-arc flag pass through unchanged, and only the
                                            // end point is rebased. The sweep flag is flipped by
                                            // |n - 1| (0 becomes 1, 1 becomes 0) because mirroring
                                            // y reverses the turning direction. Example: '5 5 0 0
                                            // 1 10 20' with origin (0,0) gives
                                            // 'A5,5,0,0,0,10,-20'.
                                            svgPath.Svg += "A" + (float.Parse(numbers[0])) + "," + (float.Parse(numbers[1])) + "," + numbers[2] + "," + numbers[3] + "," + Math.Abs(int.Parse(numbers[4]) - 1) + "," + ((float.Parse(numbers[5])) - origin[0]) + "," + (origin[1] - (float.Parse(numbers[6])));
                                        }
                                    }
                                }
                                // Only a lowercase z in the original text closes the output path;
                                // an uppercase Z was consumed by the split and does not match
                                // here.
                                if (((string)lineInfo["points"]).Contains("z"))
                                {
                                    svgPath.Svg += " z";
                                }
                                lib.Datas.Add(svgPath);
                                break;
                        }

                    }

                }
            }

            return project;
        }

        /// <summary>
        /// Builds a PcbData holding a single footprint symbol taken from
        /// component.LCPCBPackageData. Every coordinate and size is multiplied by 10 and rebased on
        /// the header origin, which is also scaled by 10, with y flipped as origin y - y. Pads and
        /// vias become entries in footprint.Pins whose PadName links to a PcbPaddefData in
        /// pcbData.Paddefs. Tracks, arcs, solid regions and svg paths become PcbPathData children
        /// of the footprint.
        /// </summary>
        public static PcbData GetLCPCBSymData(LCEDASchAndPCBPackageDatas component)
        {
            var pcbData = new PcbData();

            //创建LC的pcbsymbol数据类型
            //查询pcbsym库名此处命名为当前加载package的名称
            var footprint = new PcbSymbolData();
            pcbData.Symbols.Add(footprint);
            // The footprint name is the package title with dots turned into underscores.
            footprint.Name = component.LCPCBPackageData.title.Replace('.', '_');
             
            //生成字典接受json字符串，查对应属性
            string fieldNamesJson = "{'TRACK': ['type', '', '', 'net', 'layer', 'linewidth', 'PointsList', 'Not_Value'], 'PAD': ['type', 'shape', 'centerX', 'centerY', 'width', 'height', 'layer', 'net', 'number', 'holeradius', 'points', 'rotation', 'id', 'holelength', 'holepointy'], 'ARC': ['type', 'id', 'net', 'layer', 'linewidth', 'start', 'arc', 'end'], 'VIA': ['type', 'x', 'y', 'holeradius', 'radf', 'designrule', '', 'plated'], 'text': ['type', 'x', 'y', 'rotation', 'numbervisible', 'numbersize', 'strwidth', 'layer', 'net', 'Num', 'Size', 'linewidth', 'TextDefine', 'nvisiable'], 'svg': ['type', 'id', 'layer', 'width', 'points'], 'SOLIDREGION': ['type', 'layer', 'points'], 'rect': ['type', 'layer', 'x', 'y', 'width', 'height']}";
            //创建jarray对象，jobject封装字符串
            JObject fieldTable = JObject.Parse(fieldNamesJson);

            //创建设备原点坐标
            SKPoint origin = new SKPoint(component.LCPCBPackageData.dataStr.head.x * 10, component.LCPCBPackageData.dataStr.head.y * 10);

            // Unlike the schematic table, every list here starts with 'type', so lineInfo['type']
            // keeps the tag and drives the switch. Tags match case-sensitively, and 'text' and
            // 'rect' have field lists but no case, so they are parsed and then dropped.
            foreach (string shape in component.LCPCBPackageData.dataStr.shape)
            {
                JObject lineInfo;
                //fieldValues数组
                string[] fieldValues = shape.Split('~');
                // Tags with no entry in the table are skipped.
                if (fieldTable[fieldValues[0]] != null)
                {
                    lineInfo = new JObject();

                    //填充数据结构体 fieldValues[fieldNamesJson的元素名取第一个拆分shape得到的字符串数组]
                    for (int i = 0; i < ((JArray)fieldTable[fieldValues[0]]).Count; i++)
                    {
                        // Missing trailing fields become empty strings; the PAD case later
                        // replaces empty hole fields with defaults.
                        if (fieldValues.Length <= i)
                        {
                            lineInfo[(string)((JArray)fieldTable[fieldValues[0]])[i]] = string.Empty;

                        }
                        else
                        {
                            lineInfo[(string)((JArray)fieldTable[fieldValues[0]])[i]] = fieldValues[i];
                        }

                    }
                    // layer stays empty for VIA, whose field list has no layer entry, and for any
                    // tag without one.
                    string layer = string.Empty;
                    if (lineInfo["layer"] != null)
                    {
                        // Enum.Parse accepts either a member name or a number. A number matching a
                        // named LCLayers member comes back as that name, while a number with no
                        // named member comes back as its digits.
                        layer = Enum.Parse(typeof(LCLayers), (string)lineInfo["layer"]).ToString();
                    }
                    // A shape whose layer resolved to bare digits has no named layer and is
                    // skipped entirely; an empty layer fails TryParse and so passes through.
                    if (!Int32.TryParse(layer, out _))
                    {
                        switch (lineInfo["type"].ToString())
                        {
                            case "PAD":
                                {
                                    // Pad centre and size are scaled by 10 before use.
                                    float x = (float)lineInfo["centerX"] * 10;
                                    float y = (float)lineInfo["centerY"] * 10;
                                    float w = (float)lineInfo["width"] * 10;
                                    float h = (float)lineInfo["height"] * 10;

                                    PcbPaddefData paddef = new PcbPaddefData();
                                    PcbPathData pathData;
                                    //添加一个新数据结构
                                    var pin = new PcbPinViaData();
                                    // The pin is added before the pad shape is examined, so a
                                    // shape other than ELLIPSE, OVAL, RECT or NGON still leaves a
                                    // pin in the footprint with no PadName.
                                    footprint.Pins.Add(pin);
                                    //导入pin名
                                    pin.PinNum = (string)lineInfo["number"];
                                    // Pin position is the scaled centre rebased on the origin with
                                    // y flipped.
                                    pin.XY = new float[]
                                    {
                                           x-origin.X,
                                        origin.Y-y
                                    };
                                    //导入基础旋转
                                    pin.Rot = (float)lineInfo["rotation"];


                                    // An empty hole radius defaults to 0.2, which is above the 0.1
                                    // drill threshold below, so such a pad still gets a round
                                    // drill of 4 after scaling.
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

                                    // DSold widens each side by twice the scaled hole radius, and
                                    // DPast does the same with the hole length. Example: w = h =
                                    // 16 and hole radius 0.3 give DSold [22,22].
                                    paddef.DSold = new float[] { w + (float)lineInfo["holeradius"] * 10 * 2, h + (float)lineInfo["holeradius"] * 10 * 2 };
                                    paddef.DPast = new float[] { w + (float)lineInfo["holelength"] * 10 * 2, h + (float)lineInfo["holelength"] * 10 * 2 };
                                    // A hole radius above 0.1 gives a round drill whose size is
                                    // twice the scaled radius, so 0.3 gives [6,6].
                                    if ((float)lineInfo["holeradius"] > 0.1)
                                    {
                                        paddef.Drill = new float[] { (float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holeradius"] * 10 * 2 };
                                    }

                                    // With a hole length as well, the drill becomes a slot: the
                                    // scaled diameter and the scaled length are ordered by size
                                    // and laid along the pad's longer side. Example: radius 0.3
                                    // and length 1.2 give 6 and 12, so a pad with w > h gets
                                    // [12,6] and any other gets [6,12].
                                    if ((float)lineInfo["holelength"] > 0 && (float)lineInfo["holeradius"] > 0.1)
                                    {
                                        float minSize = Math.Min((float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holelength"] * 10);
                                        float maxSize = Math.Max((float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holelength"] * 10);
                                        if (w > h)
                                        {
                                            paddef.Drill = new float[] { maxSize, minSize };
                                        }
                                        else
                                        {
                                            paddef.Drill = new float[] { minSize, maxSize };
                                        }
                                    }
                                    // A non-positive first DSold entry removes DSold; DPast is
                                    // removed when its first entry is non-positive or whenever a
                                    // drill is set.
                                    if (paddef.DSold[0] <= 0)
                                    {
                                        paddef.DSold = null;
                                    }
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
                                            // Ellipse path data is 'E' followed by the scaled
                                            // width and height, centred on the pad.
                                            pathData.Data = $"E{w} {h}";
                                            if (w == h)
                                            {
                                                // Names encode the scaled size: 16 by 16 gives
                                                // 'Circle_16', and 15.5 by 8 gives 'Oval15_5x8' once
                                                // dots become underscores.
                                                paddef.PadName = "Circle_" + w;
                                            }
                                            else
                                            {
                                                paddef.PadName = "Oval" + w + "x" + h;
                                            }
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;
                                            paddef.Graphs.Add(pathData);
                                            // Pad definitions are shared by name. Only the first
                                            // pad with a given name adds its definition, and later
                                            // pads with that name reuse it even if their drill or
                                            // DSold differ.
                                            if (pcbData.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                pcbData.Paddefs.Add(paddef);
                                            }
                                            break;
                                        case "RECT":
                                            pathData = new PcbPathData();
                                            pathData.Layer = layer;
                                            // Rectangular pad outline, w by h, centred on the pad.
                                            pathData.Data = $"M{-w / 2},{-h / 2} L{w / 2},{-h / 2} L{w / 2},{h / 2} L{-w / 2},{h / 2} Z";
                                            if (w == h)
                                            {
                                                // A square pad is named 'Rect_16'-style and any
                                                // other 'Rect16x8'-style, before dots become
                                                // underscores.
                                                paddef.PadName = "Rect_" + w.ToString();
                                            }
                                            else
                                            {
                                                paddef.PadName = "Rect" + w.ToString() + "x" + h.ToString();
                                            }
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;
                                            paddef.Graphs.Add(pathData);
                                            if (pcbData.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                pcbData.Paddefs.Add(paddef);
                                            }
                                            break;
                                        case "NGON":
                                            // NGON points are absolute pairs, each made relative
                                            // to the pad centre, scaled by 10 and y-flipped,
                                            // giving a closed polygon in pad-local coordinates.
                                            // Example: centre (5,5) and point (6,4) give '10 10'.
                                            string[] xys = ((string)lineInfo["points"]).Split(' ');
                                            string polygonPoints = "";
                                            for (int k = 0; k < xys.Length / 2; k++)
                                            {
                                                if (k != 0)
                                                {
                                                    polygonPoints += ",";
                                                }
                                                polygonPoints += ((float.Parse(xys[k * 2]) - (float)lineInfo["centerX"]) * 10) + " " + ((float)lineInfo["centerY"] - float.Parse(xys[k * 2 + 1])) * 10;

                                            }
                                            polygonPoints += " z";
                                            pathData = new PcbPathData();
                                            pathData.Layer = layer;

                                            // Rotation is reset to 0, so the polygon is placed
                                            // exactly as its points describe it.
                                            pin.Rot = 0;

                                            pathData.Data = $"M{polygonPoints}";
                                            // The polygon pad's name and its DSold and DPast come
                                            // from the bounds of pathData.Path. These sizes are
                                            // assigned after the null checks above, so they stay
                                            // set even when a drill exists.
                                            paddef.PadName = "Polygon" + pathData.Path.Bounds.Width + "x" + pathData.Path.Bounds.Height;
                                            paddef.DSold = new float[] { pathData.Path.Bounds.Width + (float)lineInfo["holeradius"] * 10 * 2, pathData.Path.Bounds.Height + (float)lineInfo["holeradius"] * 10 * 2 };
                                            paddef.DPast = new float[] { pathData.Path.Bounds.Width + (float)lineInfo["holelength"] * 10 * 2, pathData.Path.Bounds.Height + (float)lineInfo["holelength"] * 10 * 2 };
                                            paddef.PadName = paddef.PadName.Replace('.', '_');
                                            pin.PadName = paddef.PadName;

                                            paddef.Graphs.Add(pathData);

                                            if (pcbData.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                            {
                                                pcbData.Paddefs.Add(paddef);
                                            }
                                            else
                                            {
                                                if (pcbData.Paddefs.Find(d => d.PadName == paddef.PadName) == null)
                                                {
                                                    paddef.PadName += "_No" + pcbData.Paddefs.FindAll(d => d.PadName == paddef.PadName).Count;
                                                    pcbData.Paddefs.Add(paddef);
                                                }
                                            }
                                            break;
                                    }

                                    break;
                                }
                            case "VIA":
                                // A via becomes a pin with no pin number, whose pad definition
                                // holds only a drill.
                                var via = new PcbPinViaData();

                                //创建新的paddef添加
                                via.XY = new float[] {
                                    (float)lineInfo["x"]*10 - origin .X,
                                    origin.Y-(float)lineInfo["y"]*10
                                };

                                footprint.Pins.Add(via);
                                PcbPaddefData viaPaddef = new PcbPaddefData();
                                // The drill is twice the scaled hole radius, and the pad name
                                // carries it, so radius 0.3 gives drill [6,6] and name 'Vhole6'.
                                viaPaddef.Drill = new float[] { (float)lineInfo["holeradius"] * 10 * 2, (float)lineInfo["holeradius"] * 10 * 2 };
                                viaPaddef.PadName = "Vhole" + viaPaddef.Drill[0];
                                viaPaddef.PadName = viaPaddef.PadName.Replace('.', '_');
                                via.PadName = viaPaddef.PadName;
                                // As with pads, only the first via of a given drill size adds the
                                // definition; later vias share it by name.
                                if (pcbData.Paddefs.Find(d => d.PadName == viaPaddef.PadName) == null)
                                {
                                    pcbData.Paddefs.Add(viaPaddef);
                                }

                                break;
                            case "TRACK":

                                // PointsList is space-separated x y pairs. Each pair is scaled by
                                // 10, rebased and flipped, written as 'x y', and the pairs are
                                // joined by commas into an open path.
                                string[] trackXys = ((string)lineInfo["PointsList"]).Split(' ');
                                string trackPoints = "";
                                for (int k = 0; k < trackXys.Length / 2; k++)
                                {
                                    if (k != 0)
                                    {
                                        trackPoints += ",";
                                    }
                                    trackPoints += (float.Parse(trackXys[k * 2]) * 10 - origin.X) + " " + (origin.Y - float.Parse(trackXys[k * 2 + 1]) * 10);

                                }
                                var track = new PcbPathData();
                                track.Layer = layer;
                                track.Data = "M" + trackPoints;
                                // Track width is the line width scaled by 10, matching the
                                // coordinate scale.
                                track.Width = (float)lineInfo["linewidth"] * 10;
                                footprint.Children.Add(track);
                                break;
                            case "ARC":

                                // The start and end fields are each read as a single number and
                                // used as the x and y of the arc's position, scaled and rebased;
                                // the arc field becomes the second value of 'M0,' path data, also
                                // scaled.
                                float arcX = (float)lineInfo["start"] * 10;
                                float arcY = (float)lineInfo["end"] * 10;
                                var arc = new PcbPathData();
                                arc.Layer = layer;
                                arc.XY = new float[] { arcX - origin.X, origin.Y - arcY };
                                arc.Data = "M0," + ((float)lineInfo["arc"]) * 10;
                                arc.Width = (float)lineInfo["linewidth"] * 10;
                                footprint.Children.Add(arc);
                                break;
                            case "SOLIDREGION":
                            case "svg":
                                // The path joins Children before its data and layer are filled in
                                // below.
                                var svgpath = new PcbPathData();
                                footprint.Children.Add(svgpath);
                                string points = "";
                                // The points text is split on the uppercase commands M, L, A and
                                // Z, with no C among them, and each segment is rebuilt from its
                                // count of numbers.
                                string[] segments = ((string)lineInfo["points"]).Split(new string[] { "M", "L", "A", "Z" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string segment in segments)
                                {
                                    string[] numbers = segment.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (numbers.Length == 2)
                                    {
                                        if (points != string.Empty)
                                        {
                                            points += ",";
                                        }
                                        // Two numbers form one scaled, rebased 'x,y' point, with a
                                        // comma before every point except the first.
                                        points += ((float.Parse(numbers[0])) * 10 - origin.X) + "," + (origin.Y - (float.Parse(numbers[1])) * 10);
                                    }
                                    else if (numbers.Length == 4)
                                    {
                                        // Four numbers write both pairs when the output is still
                                        // empty, and otherwise only the second pair.
                                        if (points == string.Empty)
                                        {
                                            points += ((float.Parse(numbers[0])) * 10 - origin.X) + "," + (origin.Y - (float.Parse(numbers[1])) * 10);
                                        }
                                        points += "," + ((float.Parse(numbers[2])) * 10 - origin.X) + "," + (origin.Y - (float.Parse(numbers[3])) * 10);
                                    }
                                    else if (numbers.Length == 7)
                                    {
                                        // Arcs scale their radii by 10 as well as the end point,
                                        // flip the sweep flag for the mirrored y axis, and are
                                        // appended with no comma before the 'A'.
                                        points += "A" + (float.Parse(numbers[0])) * 10 + "," + (float.Parse(numbers[1])) * 10 + "," + numbers[2] + "," + numbers[3] + "," + Math.Abs(int.Parse(numbers[4]) - 1) + "," + ((float.Parse(numbers[5])) * 10 - origin.X) + "," + (origin.Y - (float.Parse(numbers[6])) * 10);
                                    }
                                }
                                // Only the svg field list names a width, so a SOLIDREGION path
                                // keeps its default width.
                                if (lineInfo["width"] != null)
                                {
                                    svgpath.Width = (float)lineInfo["width"] * 10;
                                }
                                // Only svg paths are closed with ' z'; SOLIDREGION output is
                                // written without it.
                                if (lineInfo["type"].ToString() == "svg")
                                {
                                    points += " z";
                                    // Silkscreen outlines on the top layer are moved to
                                    // TopOverlay.
                                    if (lineInfo["id"].ToString() == "silkscreen" && layer == "TopLayer")
                                    {
                                        //这部分导入丝印图层
                                        svgpath.Layer = "TopOverlay";
                                        svgpath.Data = "M" + points;
                                    }
                                    else
                                    {
                                        //一般svg导入路径
                                        svgpath.Layer = layer;
                                        svgpath.Data = "M" + points;
                                    }

                                }
                                else
                                {
                                    svgpath.Layer = layer;
                                    svgpath.Data = "M" + points;
                                }
                                break;
                        }
                    }


                }

            }

            return pcbData;

        }

    }
}
