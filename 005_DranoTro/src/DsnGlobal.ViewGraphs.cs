/*
 * Builds display data for parsed schematic items and measures library parts. CreateNetDatas
 * switches on each item's PartType. Simple items get a colour, an anchor XY and the opening of an
 * SVG-like element in Graph.Data, which GetPathTypeData maps to a '~'-separated PathType string.
 * Ground, Port, OffPage and Part items look up the library whose Name equals their Package and add
 * a transformed copy of each library path, plus text labels, to their Graph list. For Part pins,
 * CreatePinNameGraphs and CreatePinNumberGraphs place text from each pin's transformed end.
 * GetBBox measures a library part from its '~'-separated shape records, using the field table in
 * DsnGlobal.ShapeFieldTable.
 */
using DranoTro.Model;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace DranoTro
{
    /// <summary>
    /// DsnGyro数据解析静态类
    /// </summary>
    public static partial class DsnGlobal
    {
      

        /// <summary>
        /// 创建网络元素的显示数据
        /// </summary>
        private static void CreateNetDatas(PartData itemData, List<SchPartLibData> libs)
        {
            // Each case casts itemData to the subtype its PartType names, so a mismatched object
            // throws InvalidCastException. A PartType not listed here leaves itemData untouched.
            // Matching is case-sensitive, and only Line is listed in two spellings.
            switch (itemData.PartType)
            {
                case "Label":
                    SchTextGraph labelNode = (SchTextGraph)itemData;
                    // The fixed colour is a fallback. The item's own Color replaces it only when
                    // SKColor.TryParse accepts it, so a Color string it rejects keeps the default.
                    // The parsed value is discarded and the original string is stored. Every case
                    // below repeats this pattern.
                    labelNode.Graph.Color = "#0000FF";
                    if (SKColor.TryParse(labelNode.Color, out var labelNodeColor))
                    {
                        labelNode.Graph.Color = labelNode.Color;
                    }
                    labelNode.Graph.XY = labelNode.StartPoint;
                    // GetPathTypeData keeps only the text after the last '>', so "<text><tspan>R1"
                    // becomes Text content "R1".
                    labelNode.Graph.Data = "<text><tspan>" + labelNode.Text;
                    break;
                case "Pin":
                    SchLibPinGraph libpinNode = (SchLibPinGraph)itemData;
                    libpinNode.Graph.Color = "#0000FF";
                    if (SKColor.TryParse(libpinNode.Color, out var pinColor))
                    {
                        libpinNode.Graph.Color = libpinNode.Color;
                    }
                    // Points are written as "x,y x,y". For example, StartPoint {10,20} and
                    // EndPoint {30,20} give `<polyline points="10,20 30,20`, which GetPathTypeData
                    // turns into "Poly~M10,20 30,20". Its attribute pattern reads up to a quote or
                    // to the end of the string, so the open value is still captured whole.
                    libpinNode.Graph.Data = "<polyline " +
                        "points=\"" + string.Join(",", libpinNode.StartPoint) + " " + string.Join(",", libpinNode.EndPoint);
                    break;
                // Both spellings share one branch. Unlike Pin, this branch also copies LineWidth
                // into the graph's stroke width.
                case "Line":
                case "line":
                    SchLineGraph lineNode = (SchLineGraph)itemData;
                    lineNode.Graph.Color = "#FF0000";
                    if (SKColor.TryParse(lineNode.Color, out var lineColor))
                    {
                        lineNode.Graph.Color = lineNode.Color;
                    }
                    lineNode.Graph.Width = lineNode.LineWidth;
                    lineNode.Graph.Data = "<polyline " +
                        "points=\"" + string.Join(",", lineNode.StartPoint) + " " + string.Join(",", lineNode.EndPoint);
                    break;
                case "Box":
                    SchBoxGraph boxNode = (SchBoxGraph)itemData;
                    boxNode.Graph.Color = "#FF0000";
                    if (SKColor.TryParse(boxNode.Color, out var boxColor))
                    {
                        boxNode.Graph.Color = boxNode.Color;
                    }
                    // The anchor is the box centre, while the rect size is End minus Start. For
                    // example, Start (0,0) and End (40,20) give XY (20,10), width 40 and height
                    // 20. If End lies before Start on an axis, that size comes out negative.
                    boxNode.Graph.XY = new float[2] { (boxNode.StartPoint[0] + boxNode.EndPoint[0]) / 2, (boxNode.StartPoint[1] + boxNode.EndPoint[1]) / 2 };
                    // Only the FillStyle "Color" sets IsFill here. Any other value leaves IsFill
                    // as it was.
                    if (boxNode.FillStyle == "Color")
                    {
                        boxNode.Graph.IsFill = true; ;
                    }
                    // GetPathTypeData maps this to "Rec~width~height~rx~ry", passing the radii
                    // through as written.
                    boxNode.Graph.Data = "<rect " +
                        "width=\"" + (boxNode.EndPoint[0] - boxNode.StartPoint[0]) + "\" " +
                        "height=\"" + (boxNode.EndPoint[1] - boxNode.StartPoint[1]) + "\" " +
                        "rx=\"" + boxNode.RadiusX + "\" " +
                        "ry=\"" + boxNode.RadiusY;
                    break;
                case "Svg":
                    SchSvgGraph svgNode = (SchSvgGraph)itemData;
                    svgNode.Graph.Color = "#FF0000";
                    if (SKColor.TryParse(svgNode.Color, out var svgColor))
                    {
                        svgNode.Graph.Color = svgNode.Color;
                    }
                    if (svgNode.FillStyle == "Color")
                    {
                        svgNode.Graph.IsFill = true;
                    }
                    // GetPathTypeData treats only the exact "<g>" prefix as Path and takes the
                    // text after the last '>' as path data, so Svg is used as raw path data.
                    svgNode.Graph.Data = "<g>" + svgNode.Svg;
                    break;
                case "Ellipse":
                    SchEllipseGraph ellipseNode = (SchEllipseGraph)itemData;
                    
                    ellipseNode.Graph.Color = "#FF0000";
                    if (SKColor.TryParse(ellipseNode.Color, out var ellipseColor))
                    {
                        ellipseNode.Graph.Color = ellipseNode.Color;
                    }
                    if (ellipseNode.FillStyle == "Color")
                    {
                        ellipseNode.Graph.IsFill = true; ;
                    }
                    // rx and ry are half the span between the corners. For example, corners at
                    // X 0 and 10 give rx 5.
                    ellipseNode.Graph.XY = new float[2] { (ellipseNode.StartPoint[0] + ellipseNode.EndPoint[0]) / 2, (ellipseNode.StartPoint[1] + ellipseNode.EndPoint[1]) / 2 };
                    // GetPathTypeData doubles rx and ry for Oval, which restores the full span.
                    // Corners at X 0 and 10 give rx 5, then Oval width 10.
                    ellipseNode.Graph.Data = "<ellipse " +
                        "rx=\"" + (ellipseNode.EndPoint[0] - ellipseNode.StartPoint[0]) / 2 + "\" " +
                        "ry=\"" + (ellipseNode.EndPoint[1] - ellipseNode.StartPoint[1]) / 2;
                    break;
                case "Pic":
                    SchPicGraph picNode = (SchPicGraph)itemData;
                    picNode.Graph.Color = "#444444";
                    if (SKColor.TryParse(picNode.Color, out var picColor))
                    {
                        picNode.Graph.Color = picNode.Color;
                    }
                    // Unlike Box, the image is anchored at StartPoint, and EndPoint is written as
                    // width and height rather than as a far corner. GetPathTypeData reduces any
                    // image element to just "Pic".
                    picNode.Graph.XY = new float[2] { picNode.StartPoint[0], picNode.StartPoint[1] };
                    picNode.Graph.Data = "<image x=\"" + picNode.StartPoint[0] + "\" " +
                        "y=\"" + picNode.StartPoint[1] + "\" " +
                        "width=\"" + picNode.EndPoint[0] + "\" " +
                        "height=\"" + picNode.EndPoint[1] + "\" " +
                        "href=\"" + picNode.Pic;
                    break;
                case "Wire":
                    SchLineGraph wireNode = (SchLineGraph)itemData;
                    // Wire reuses SchLineGraph and the Line string form, differing only in its
                    // default colour.
                    wireNode.Graph.Color = "#AEC7E9";
                    if (SKColor.TryParse(wireNode.Color, out var wireColor))
                    {
                        wireNode.Graph.Color = wireNode.Color;
                    }
                    wireNode.Graph.Width = wireNode.LineWidth;
                    wireNode.Graph.Data = "<polyline " +
                        "points=\"" + string.Join(",", wireNode.StartPoint) + " " + string.Join(",", wireNode.EndPoint);
                    break;
                case "Text":
                    SchTextGraph textNode = (SchTextGraph)itemData;
                    textNode.Graph.Color = "#FF0000";
                    if (SKColor.TryParse(textNode.Color, out var textColor))
                    {
                        textNode.Graph.Color = textNode.Color;
                    }
                    // Text is anchored 7 less than StartPoint in Y, while Label uses StartPoint as
                    // is. For example, StartPoint (100,50) gives XY (100,43).
                    textNode.Graph.XY = new float[2] { itemData.StartPoint[0], itemData.StartPoint[1] - 7 };
                    textNode.Graph.Data = "<text><tspan>" + textNode.Text;
                    break;
                case "Junction":
                    SchJunctionGraph junctionNode = (SchJunctionGraph)itemData;
                    junctionNode.Graph.Color = "#0000FF";
                    if (SKColor.TryParse(junctionNode.Color, out var junctionColor))
                    {
                        junctionNode.Graph.Color = junctionNode.Color;
                    }
                    // This Data is a complete element. GetPathTypeData reads rx and ry as 4 and
                    // returns "Oval~8~8", a filled circle 8 across, anchored at StartPoint.
                    junctionNode.Graph.IsFill = true;
                    junctionNode.Graph.XY = junctionNode.StartPoint;
                    junctionNode.Graph.Data="<ellipse rx=\"4\" ry=\"4\"/>";
                    break;
                case "Ground":
                    SchPartData groundNode = (SchPartData)itemData;
                    // The library is the first whose Name is the part's Package. With no match,
                    // nothing is drawn for this item.
                    SchPartLibData groundLib = libs.Find((lib) => lib.Name == groundNode.Propertys.Package);
                    if (groundLib != null)
                    {
                        // Each library shape becomes its own GraphPath in groundNode.Graph, so the
                        // symbol is a list of paths rather than one Data string.
                        foreach (PartData libItem in groundLib.Datas)
                        {
                            GraphPath groundPath = new GraphPath();
                            groundPath.Color = "#0000FF";
                            if (SKColor.TryParse(libItem.Color, out var pathColor))
                            {
                                groundPath.Color = libItem.Color;
                            }
                            // new SKPath(path) copies the library path, so the transforms below
                            // leave the library shape unchanged for the next placement. Rotation
                            // is applied about the library origin before the offset. Swapping the
                            // two steps would swing the shape around the sheet origin instead. The
                            // angle is negated before being passed to SkiaSharp.
                            groundPath.Path = new SKPath(libItem.Graph.Path);
                            groundPath.Path.Transform(SKMatrix.CreateRotationDegrees(-groundNode.Rotation));
                            groundPath.Path.Offset(groundNode.StartPoint[0], groundNode.StartPoint[1]);
                            groundNode.Graph.Add(groundPath);
                        }

                        GraphPath groundText = new GraphPath();
                        groundText.Color = "#FF0000";
                        // X stays at StartPoint, and Y is StartPoint plus half the library box
                        // height plus 1. For example, StartPoint (200,100) and Bbox.Height 20 give
                        // XY (200,111).
                        groundText.XY = new float[2] { groundNode.StartPoint[0], groundLib.Bbox.Height / 2 + groundNode.StartPoint[1] + 1 };
                        groundText.Data = "<text><tspan>" + groundNode.Propertys.Value;
                        groundNode.Graph.Add(groundText);
                    }
                    break;
                case "Port":
                case "OffPage":
                    SchPartData portNode = (SchPartData)itemData;
                    SchPartLibData portLib = libs.Find((lib) => lib.Name == portNode.Propertys.Package);
                    if (portLib != null)
                    {
                        // pinEnd is read after rotation and offset, so it is in sheet coordinates
                        // and can be compared directly with StartPoint.
                        float[] pinEnd = new float[2];
                        foreach (PartData libItem in portLib.Datas)
                        {
                            GraphPath portPath = new GraphPath();
                            portPath.Color = "#0000FF";
                            if (SKColor.TryParse(libItem.Color, out var pathColor))
                            {
                                portPath.Color = libItem.Color;
                            }
                            // With FillStyle "Color", the colour is set to libItem.Color even when
                            // TryParse rejected it, replacing the "#0000FF" fallback.
                            if (libItem.FillStyle == "Color")
                            {
                                portPath.IsFill = true;
                                portPath.Color = libItem.Color;
                            }
                            portPath.Path = new SKPath(libItem.Graph.Path);
                            portPath.Path.Transform(SKMatrix.CreateRotationDegrees(-portNode.Rotation));
                            portPath.Path.Offset(portNode.StartPoint[0], portNode.StartPoint[1]);
                            portNode.Graph.Add(portPath);

                            // The last pin in the library wins. If the library has no pin,
                            // pinEnd stays (0,0), and none of the label branches below match
                            // unless StartPoint is also at the origin.
                            if (libItem.PartType == "Pin")
                            {
                                pinEnd = new float[2]
                                {
                                    portPath.Path.LastPoint.X,
                                    portPath.Path.LastPoint.Y
                                };
                            }
                        }

                        // The five tests compare pinEnd with StartPoint using exact float equality
                        // and cannot overlap, so at most one label is added. A pin end that
                        // differs in both X and Y gets none. For example, StartPoint (100,50) and
                        // pinEnd (100,80) match this branch: Rot 90 and XY (103,-10).
                        if (pinEnd[0] == portNode.StartPoint[0] && pinEnd[1] > portNode.StartPoint[1])
                        {
                            GraphPath portLabel = new GraphPath();
                            portLabel.Rot = 90;
                            portLabel.Color = "#FF0000";
                            if (SKColor.TryParse(portNode.Color, out var labelColor))
                            {
                                portLabel.Color = portNode.Color;
                            }
                            portLabel.XY = new float[2] { pinEnd[0] + 3, portNode.StartPoint[1] - 60 };
                            portLabel.Data = "<text><tspan>" + portNode.Propertys.Value;
                            portNode.Graph.Add(portLabel);
                        }
                        // This branch handles a pin end with smaller Y. The label sits at
                        // StartPoint Y plus 60, and its text is prefixed with "(".
                        if (pinEnd[0] == portNode.StartPoint[0] && pinEnd[1] < portNode.StartPoint[1])
                        {
                            GraphPath portLabel = new GraphPath();
                            portLabel.Rot = 90;
                            portLabel.Color = "#FF0000";
                            if (SKColor.TryParse(portNode.Color, out var labelColor))
                            {
                                portLabel.Color = portNode.Color;
                            }
                            portLabel.XY = new float[2] { pinEnd[0] + 3, portNode.StartPoint[1] + 60 };
                            portLabel.Data = "<text><tspan>(" + portNode.Propertys.Value;
                            portNode.Graph.Add(portLabel);
                        }
                        // This branch handles a pin end to the right, with an unrotated label 60
                        // left of StartPoint and 3 less than the pin end in Y. For example,
                        // StartPoint (100,50) and pinEnd (120,50) give XY (40,47).
                        if (pinEnd[0] > portNode.StartPoint[0] && pinEnd[1] == portNode.StartPoint[1])
                        {
                            GraphPath portLabel = new GraphPath();
                            portLabel.Color = "#FF0000";
                            if (SKColor.TryParse(portNode.Color, out var labelColor))
                            {
                                portLabel.Color = portNode.Color;
                            }
                            portLabel.XY = new float[2] { portNode.StartPoint[0] - 60, pinEnd[1] - 3 };
                            portLabel.Data = "<text><tspan>" + portNode.Propertys.Value;
                            portNode.Graph.Add(portLabel);
                        }
                        // This mirrors the previous branch: the label sits 60 right of StartPoint
                        // and its text carries the "(" prefix.
                        if (pinEnd[0] < portNode.StartPoint[0] && pinEnd[1] == portNode.StartPoint[1])
                        {
                            GraphPath portLabel = new GraphPath();
                            portLabel.Color = "#FF0000";
                            if (SKColor.TryParse(portNode.Color, out var labelColor))
                            {
                                portLabel.Color = portNode.Color;
                            }
                            portLabel.XY = new float[2] { portNode.StartPoint[0] + 60, pinEnd[1] - 3 };
                            portLabel.Data = "<text><tspan>(" + portNode.Propertys.Value;
                            portNode.Graph.Add(portLabel);
                        }
                        // When the pin ends exactly on StartPoint, the points give no direction,
                        // so Rotation chooses the offset. Only exact 90, 180 and 270 are matched;
                        // 0 and every other angle take the default.
                        if (pinEnd[0] == portNode.StartPoint[0] && pinEnd[1] == portNode.StartPoint[1])
                        {
                            GraphPath portLabel = new GraphPath();
                            portLabel.Color = "#FF0000";
                            if (SKColor.TryParse(portNode.Color, out var labelColor))
                            {
                                portLabel.Color = portNode.Color;
                            }
                            switch (portNode.Rotation)
                            {
                                case 90:
                                    portLabel.XY = new float[2] { portNode.StartPoint[0] + 3, pinEnd[1] - 25 };
                                    portLabel.Rot = 90;
                                    portLabel.Data = "<text><tspan>(" + portNode.Propertys.Value;
                                    break;
                                case 180:
                                    portLabel.XY = new float[2] { portNode.StartPoint[0] - 25, pinEnd[1] - 3 };
                                    portLabel.Data = "<text><tspan>(" + portNode.Propertys.Value;
                                    break;
                                case 270:
                                    portLabel.XY = new float[2] { portNode.StartPoint[0] - 3, pinEnd[1] + 25 };
                                    portLabel.Rot = 270;
                                    portLabel.Data = "<text><tspan>(" + portNode.Propertys.Value;
                                    break;
                                default:
                                    // For example, StartPoint (100,50) with Rotation 0 places the
                                    // label at (125,47), unrotated.
                                    portLabel.XY = new float[2] { portNode.StartPoint[0] + 25, pinEnd[1] - 3 };
                                    portLabel.Data = "<text><tspan>" + portNode.Propertys.Value;
                                    break;
                            }
                            portNode.Graph.Add(portLabel);
                        }
                    }
                    break;
                case "Part":
                    SchPartData partNode = (SchPartData)itemData;
                    SchPartLibData partLib = libs.Find((lib) => lib.Name == partNode.Propertys.Package);

                    // With no library whose Name equals Package, nothing is drawn for this part,
                    // not even its reference or value text.
                    if (partLib != null)
                    {
                        foreach (PartData libItem in partLib.Datas)
                        {

                            GraphPath partPath = new GraphPath();
                            partPath.Color = "#0000FF";
                            if (SKColor.TryParse(libItem.Color, out var pathColor))
                            {
                                partPath.Color = libItem.Color;
                            }
                            // As in the Port case, a "Color" fill takes libItem.Color even when
                            // TryParse rejected it.
                            if (libItem.FillStyle == "Color")
                            {
                                partPath.IsFill = true;
                                partPath.Color = libItem.Color;
                            }
                            partPath.Path = new SKPath(libItem.Graph.Path);
                            // The mirror flips X about the library origin before rotation and
                            // offset, so the mirrored shape is then turned and placed like any
                            // other. Flipping after rotating would mirror along a different axis.
                            if (partNode.Mirror)
                            {
                                partPath.Path.Transform(SKMatrix.CreateScale(-1, 1));
                            }
                            partPath.Path.Transform(SKMatrix.CreateRotationDegrees(-partNode.Rotation));
                            partPath.Path.Offset(partNode.StartPoint[0], partNode.StartPoint[1]);

                            partNode.Graph.Add(partPath);

                            // This runs after partPath is added to Graph, but it changes the same
                            // object, so the recolour still shows. The pin path must already be
                            // transformed, because the label helpers read its final end points.
                            if (libItem.PartType == "Pin")
                            {
                                partPath.Color = "#0000FF";
                                if (SKColor.TryParse(libItem.Color, out var pinPathColor))
                                {
                                    partPath.Color = libItem.Color;
                                }
                                if (partLib.PinNameVisable)
                                {
                                    // The cast assumes every library item with PartType "Pin" is a
                                    // SchLibPinGraph; any other type throws here.
                                    partNode.Graph.AddRange(CreatePinNameGraphs(partPath.Path, ((SchLibPinGraph)libItem).PinName));
                                }
                                if (partLib.PinNumberVisable)
                                {
                                    partNode.Graph.AddRange(CreatePinNumberGraphs(partPath.Path, ((SchLibPinGraph)libItem).PinNum));
                                }
                            }
                        }

                        // The reference text sits at StartPoint Y plus 1, and the value text at Y
                        // minus 5. Both stay at StartPoint X and ignore Rotation and Mirror.
                        GraphPath referenceText = new GraphPath();
                        referenceText.Color = "#FF0000";
                        referenceText.XY = new float[2] { partNode.StartPoint[0], partNode.StartPoint[1] + 1 };
                        referenceText.Data = "<text><tspan>" + partNode.Propertys.Part_Reference;
                        partNode.Graph.Add(referenceText);


                        GraphPath valueText = new GraphPath();
                        valueText.Color = "#FF0000";
                        valueText.XY = new float[2] { partNode.StartPoint[0], partNode.StartPoint[1] - 5 };
                        valueText.Data = "<text><tspan>" + partNode.Propertys.Value;
                        partNode.Graph.Add(valueText);

                    }
                    break;
            }
        }

        /// <summary>
        /// CreateNetDatas writes each drawing as the opening of an SVG element, while GraphPath
        /// builds its path with GetGraphFromData, which reads PathType strings. This gives the
        /// PathType string for such an element: polyline points as Poly, rect as Rec, ellipse as
        /// Oval (of twice the radii rx and ry), the path after "&lt;g&gt;" as Path, image as Pic
        /// and any text as left-aligned Text. Other data is returned unchanged.
        /// </summary>
        internal static string GetPathTypeData(string data)
        {
            // Strings that do not start with '<' are taken as PathType strings already and pass
            // through.
            if (!data.StartsWith("<"))
            {
                return data;
            }
            // If a name repeats, the later value overwrites the earlier one.
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            // Each match is name="value, where the value runs to the next quote or to the end of
            // the string. Both closed and open trailing attributes are therefore read.
            foreach (Match match in Regex.Matches(data, "(\\w+)=\"([^\"]*)"))
            {
                attributes[match.Groups[1].Value] = match.Groups[2].Value;
            }
            // The content is the text after the last '>'. A string with no '>' gives LastIndexOf
            // -1, so Substring(0) returns the whole string; only the g and default branches use
            // it.
            string content = data.Substring(data.LastIndexOf('>') + 1);
            // The element name is the word right after the leading '<'.
            switch (Regex.Match(data, "^<(\\w+)").Groups[1].Value)
            {
                case "polyline":
                    // The indexer throws KeyNotFoundException if the element lacks a required
                    // attribute; the same holds for rect and ellipse.
                    return "Poly~M" + attributes["points"];
                case "rect":
                    return "Rec~" + attributes["width"] + "~" + attributes["height"] + "~" + attributes["rx"] + "~" + attributes["ry"];
                case "ellipse":
                    // For example, rx 5 and ry 3 give "Oval~10~6".
                    return "Oval~" + float.Parse(attributes["rx"]) * 2 + "~" + float.Parse(attributes["ry"]) * 2;
                case "image":
                    return "Pic";
                // Pin-name strings start with "<g title=", so they fail this guard and fall to the
                // default. "<g title=\"PinName\"><text><tspan>VCC" becomes Text with content
                // "VCC".
                case "g" when data.StartsWith("<g>"):
                    return "Path~" + content;
                default:
                    // Every other element, including text and titled g groups, becomes
                    // left-aligned text. Attributes such as the translate transform are read above
                    // but not carried into the result.
                    return "Text~LEFT~" + Paint.TextSize + "~false~" + content;
            }
        }

        /// <summary>
        /// Returns a list holding exactly one GraphPath, anchored near the pin's last point, which
        /// is its end after the caller's transforms. A pin wider than tall counts as horizontal. A
        /// zero-length pin has equal bounds and takes the vertical branch with Rot 90.
        /// </summary>
        private static List<GraphPath> CreatePinNameGraphs(SKPath pinPath,string text)
        {
            List<GraphPath> graphs = new List<GraphPath>();

            GraphPath graph = new GraphPath();
            // The colour is fixed here and does not come from the library item.
            graph.Color = "rgb(255,255,0)";
            if (pinPath.Bounds.Height < pinPath.Bounds.Width)
            {
                // If the first X exceeds the last X, the pin runs leftward and ends on its left.
                // The name then goes 2 left of the end and 3 less in Y. For example, a last point
                // of (50,20) gives XY (48,17).
                if (pinPath.Points[0].X > pinPath.LastPoint.X)
                {
                    graph.XY = new float[2] { pinPath.LastPoint.X - 2, pinPath.LastPoint.Y - 3 };
                    graph.Data = "<g title=\"" + "PinName" + "\"><text transform=\"translate(-3,0)\"><tspan>" + text;

                    graphs.Add(graph);
                }
                else
                {
                    // For a rightward pin, the name goes 2 past the end in X and 3 less in Y, with
                    // no translate.
                    graph.XY = new float[2] { pinPath.LastPoint.X + 2, pinPath.LastPoint.Y - 3 };
                    graph.Data = "<g title=\"" + "PinName" + "\"><text><tspan>" + text;

                    graphs.Add(graph);
                }
            }
            else
            {
                // Names on vertical pins are rotated 90, and the offset is 3 in X beside the end.
                graph.Rot = 90;
                if (pinPath.Points[0].Y > pinPath.LastPoint.Y)
                {
                    // If the first Y exceeds the last Y, the end is at the smaller Y, and the name
                    // moves 2 further in that direction.
                    graph.XY = new float[2] { pinPath.LastPoint.X + 3, pinPath.LastPoint.Y - 2 };
                    graph.Data = "<g title=\"" + "PinName" + "\"><text transform=\"translate(-3,0)\"><tspan>" + text;

                    graphs.Add(graph);
                }
                else
                {
                    // For the opposite direction, the name moves 2 past the end in Y.
                    graph.XY = new float[2] { pinPath.LastPoint.X + 3, pinPath.LastPoint.Y + 2 };
                    graph.Data = "<g title=\"" + "PinName" + "\"><text><tspan>" + text;

                    graphs.Add(graph);
                }

            }
            return graphs;
        }
      
       
        /// <summary>
        /// Like CreatePinNameGraphs, this returns a list holding exactly one GraphPath and
        /// classifies the pin the same way. The offsets differ so the number lands elsewhere than
        /// the name.
        /// </summary>
        private static List<GraphPath> CreatePinNumberGraphs(SKPath pinPath,string text)
        {
            List<GraphPath> graphs = new List<GraphPath>();

            GraphPath graph = new GraphPath();
            graph.Color = "#FF0000";
            // The pin number is placed on the side opposite the pin name from CreatePinNameGraphs, so the
            // two texts do not overlap at the same end.
            if (pinPath.Bounds.Height < pinPath.Bounds.Width)
            {
                if (pinPath.Points[0].X > pinPath.LastPoint.X)
                {
                    // For a leftward pin ending at (50,20), the number goes to (52,21), while the
                    // name goes to (48,17).
                    graph.XY = new float[2] { pinPath.LastPoint.X + 2, pinPath.LastPoint.Y +1};
                    // There is no tspan, but GetPathTypeData still takes the text after the last
                    // '>' as the content.
                    graph.Data = "<g title=\"" + "Pinnum" + "\"><text>" + text;

                    graphs.Add(graph);
                }
                else
                {
                    graph.XY = new float[2] { pinPath.LastPoint.X - 2, pinPath.LastPoint.Y + 1 };
                    graph.Data = "<g title=\"" + "Pinnum" + "\"><text transform=\"translate(-3,0)\">" + text;

                    graphs.Add(graph);
                }
            }
            else
            {
                // Numbers on vertical pins are also rotated 90, placed 1 less than the end in X,
                // and offset 2 in Y away from the name.
                graph.Rot = 90;
                if (pinPath.Points[0].Y > pinPath.LastPoint.Y)
                {
                    graph.XY = new float[2] { pinPath.LastPoint.X - 1, pinPath.LastPoint.Y + 2 };
                    graph.Data = "<g title=\"" + "Pinnum" + "\"><text>" + text;

                    graphs.Add(graph);
                }
                else
                {
                    graph.XY = new float[2] { pinPath.LastPoint.X - 1, pinPath.LastPoint.Y - 2 };
                    graph.Data = "<g title=\"" + "Pinnum" + "\"><text transform=\"translate(-3,0)\">" + text;
                    
                    graphs.Add(graph);
                }

            }
            return graphs;
        }


        

        /// <summary>
        /// Builds the bounding box of a library part by splitting each shape record on '~' and
        /// naming its fields from the "mappingNet" list that the record's first field selects in
        /// the parsed DsnGlobal.ShapeFieldTable. Fields whose "type" entry is 1 are read as floats, and an
        /// empty numeric field becomes 0. Fields past the end of a record are skipped, so a later
        /// lookup of a missing key returns null.
        /// </summary>
        private static RectangleF GetBBox(LCEDAPartParentData nodeData)
        {
            // The table is parsed again on every call. Each record's first field must be a key in
            // it, and that entry's "mappingNet" and "type" arrays are read in parallel by field
            // position.
            JObject table = JObject.Parse(DsnGlobal.ShapeFieldTable);
            // point is reused as scratch for each coordinate before it is folded into the running
            // minimum and maximum.
            float[] point = new float[2];
            float maxX = -99999;
            float maxY = -99999;
            // The minimum starts at 99999, so coordinates at or above that never lower it, and the
            // maximum at -99999, so coordinates at or below that never raise it. Both cases fall
            // through to the stored BBox below.
            float minX = 99999;
            float minY = 99999;

            string[] shapes = nodeData.shape;
            foreach (string shape in shapes)
            {
                point[0] = 0;
                point[1] = 0;
                // Empty fields survive the split. For example, a record ending in "~~" yields
                // empty strings, which numeric fields turn into 0.
                string[] fields = shape.Split('~');

                JObject shapeData = new JObject();
                // Record fields beyond the mappingNet count are ignored.
                for (int i = 0; i < table[fields[0]]["mappingNet"].Count(); i++)
                {
                    if (fields.Length > i)
                    {
                        if ((int)table[fields[0]]["type"][i] == 1)
                        {
                            if (fields[i].Length == 0)
                            {
                                shapeData[(string)((JArray)(table[fields[0]]["mappingNet"]))[i]] = 0;
                            }
                            else
                            {
                                shapeData[(string)((JArray)(table[fields[0]]["mappingNet"]))[i]] = float.Parse(fields[i]);
                            }

                        }
                        else
                        {
                            shapeData[(string)((JArray)(table[fields[0]]["mappingNet"]))[i]] = fields[i];
                        }
                    }

                }
                // The table entry's "net" wins. Only when it has none is the record's own "net"
                // field used.
                shapeData["net"] = table[fields[0]]["net"] ?? shapeData["net"];
                if (shapeData["net"].ToString() == "Pin")
                {
                    // pointList is read as space-separated X Y pairs. For example, "0 0 10 5"
                    // gives the points (0,0) and (10,5).
                    string[] coords = shapeData["pointList"].ToString().Split(' ');
                    // The integer division drops an odd trailing coordinate.
                    for (int i = 0; i < coords.Length / 2; i++)
                    {
                        point[0] = (float)Convert.ToDouble(coords[2 * i]);
                        point[1] = (float)Convert.ToDouble(coords[2 * i + 1]);
                        maxX = maxX > point[0] ? maxX : point[0];
                        maxY = maxY > point[1] ? maxY : point[1];
                        minX = minX < point[0] ? minX : point[0];
                        minY = minY < point[1] ? minY : point[1];
                    }
                }
                else if (shapeData["net"].ToString() == "Text")
                {
                    // The lookbehind split cuts just after each '>' and keeps it, and the Where
                    // drops a trailing piece with no '>'. Each kept piece is split on spaces; its
                    // second and third tokens become X and Y, and pieces with fewer than three
                    // tokens are skipped.
                    foreach (var piece in Regex.Split(shapeData["text"].ToString(), @"(?<=>)").Where(s => s.EndsWith(">")))
                    {
                        // This reuses shapes, the array being enumerated by the outer foreach.
                        // Because the foreach already holds the original array, the outer loop
                        // itself goes on unchanged.
                        shapes = piece.Split(' ');
                        if (shapes.Length >= 3)
                        {
                            point[0] = (float)Convert.ToDouble(shapes[1]);
                            point[1] = (float)Convert.ToDouble(shapes[2]);
                            maxX = maxX > point[0] ? maxX : point[0];
                            maxY = maxY > point[1] ? maxY : point[1];
                            minX = minX < point[0] ? minX : point[0];
                            minY = minY < point[1] ? minY : point[1];
                        }
                    }
                }
                else if (shapeData["net"].ToString() == "Pth")
                {
                    // SKPath.Points includes curve control points, so the box can reach past the
                    // drawn curve.
                    foreach (var pathPoint in SKPath.ParseSvgPathData(shapeData["text"].ToString()).Points)
                    {
                        point[0] = pathPoint.X;
                        point[1] = pathPoint.Y;
                        maxX = maxX > point[0] ? maxX : point[0];
                        maxY = maxY > point[1] ? maxY : point[1];
                        minX = minX < point[0] ? minX : point[0];
                        minY = minY < point[1] ? minY : point[1];
                    }
                }
                else if (shapeData["net"].ToString() == "Polygon")
                {
                    // Polygon point lists are read the same way as Pin, in X Y pairs.
                    string[] coords = shapeData["pointList"].ToString().Split(' ');
                    for (int i = 0; i < coords.Length / 2; i++)
                    {
                        point[0] = (float)Convert.ToDouble(coords[2 * i]);
                        point[1] = (float)Convert.ToDouble(coords[2 * i + 1]);
                        maxX = maxX > point[0] ? maxX : point[0];
                        maxY = maxY > point[1] ? maxY : point[1];
                        minX = minX < point[0] ? minX : point[0];
                        minY = minY < point[1] ? minY : point[1];
                    }
                }
                else if (shapeData["net"].ToString() == "Line")
                {

                    // Only the two endpoints count for a line; its stroke width is not added.
                    point[0] = (float)Convert.ToDouble(shapeData["startX"].ToString());
                    point[1] = (float)Convert.ToDouble(shapeData["startY"].ToString());
                    maxX = maxX > point[0] ? maxX : point[0];
                    maxY = maxY > point[1] ? maxY : point[1];
                    minX = minX < point[0] ? minX : point[0];
                    minY = minY < point[1] ? minY : point[1];
                    point[0] = (float)Convert.ToDouble(shapeData["endX"].ToString());
                    point[1] = (float)Convert.ToDouble(shapeData["endY"].ToString());
                    maxX = maxX > point[0] ? maxX : point[0];
                    maxY = maxY > point[1] ? maxY : point[1];
                    minX = minX < point[0] ? minX : point[0];
                    minY = minY < point[1] ? minY : point[1];

                }
                else if (shapeData["net"].ToString() == "Rectangle")
                {

                    // The minimum comes from x and y, and the maximum from x plus width and y plus
                    // height. For example, x 2 and width 6 span X 2 to 8.
                    float x = (float)Convert.ToDouble(shapeData["x"].ToString());
                    float y = (float)Convert.ToDouble(shapeData["y"].ToString());
                    float w = (float)Convert.ToDouble(shapeData["width"].ToString());
                    float h = (float)Convert.ToDouble(shapeData["height"].ToString());
                    float maxX1 = x + w;
                    float maxY1 = y + h;
                    maxX = maxX > maxX1 ? maxX : maxX1;
                    maxY = maxY > maxY1 ? maxY : maxY1;
                    minX = minX < x ? minX : x;
                    minY = minY < y ? minY : y;
                }
                else if (shapeData["net"].ToString() == "Solid")
                {
                    // The ellipse extends rx and ry either side of its centre. For example, cx 10
                    // and rx 4 span X 6 to 14. A net matching no branch here adds nothing to the
                    // box.
                    double cx = Convert.ToDouble(shapeData["cx"].ToString());
                    double cy = Convert.ToDouble(shapeData["cy"].ToString());
                    double rx = Convert.ToDouble(shapeData["rx"].ToString());
                    double ry = Convert.ToDouble(shapeData["ry"].ToString());
                    float minX1 = (float)(cx - rx);
                    float minY1 = (float)(cy - ry);
                    float maxX1 = (float)(cx + rx);
                    float maxY1 = (float)(cy + ry);
                    maxX = maxX > maxX1 ? maxX : maxX1;
                    maxY = maxY > maxY1 ? maxY : maxY1;
                    minX = minX < minX1 ? minX : minX1;
                    minY = minY < minY1 ? minY : minY1;

                }
            }
            // The start values double as "nothing found" markers. 99999 means no shape set a
            // minimum, and -99999 means no shape set a maximum; then the stored BBox gives its
            // left or top, or its right (x plus width) or bottom (y plus height).
            minX = (minX == 99999) ? nodeData.BBox.x : minX;
            minY = (minY == 99999) ? nodeData.BBox.y : minY;
            maxX = (maxX == -99999) ? (float)(nodeData.BBox.x + nodeData.BBox.width) : maxX;
            maxY = (maxY == -99999) ? (float)(nodeData.BBox.y + nodeData.BBox.height) : maxY;
            return new RectangleF(minX, minY, maxX, maxY);
        }
    }
}
