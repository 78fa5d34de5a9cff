/*
 * Reads schematic symbol records from a byte buffer and turns their shapes and pins into model
 * objects on a SchProject. Every parser takes the buffer and a read position and returns the
 * position to continue from, so callers chain calls by feeding each result into the next.
 * ParseSchSymLib and the three instance parsers check a leading tag byte and append a new
 * SchPartLibData to cSchProject.Libs. They then hand nested shapes, pins and parameters to the
 * smaller parsers, which add their graphs to Libs.Last(). That shared "last library" is the only
 * link between the levels, so a library must be added before any shape or pin parser runs, since
 * LINQ Last() throws on an empty list. Most records share one layout: a length, a skipped word, a
 * colour block located by FindStartEndByte, and a length-prefixed parameter block that is skipped
 * whole.
 */
using DranoTro.Model;
using System;
using System.Linq;
using System.Text;


namespace DranoTro
{
    public static partial class DsnGlobal
    {
        //解析椭圆
        static uint ParseSRoundRectInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            // On entry the position points at the record's length field, because the dispatchers
            // have already stepped over the type byte and the bytes after it. The method adds one
            // SchEllipseGraph to the newest library and returns where the next record should
            // start.
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            // Upper bound for the record's end: the offset just after the length field, plus the
            // length, plus one more SizeOf4. With the length field at offset 100 and a length of
            // 40, the bound is 140 plus two SizeOf4 widths. The clamp near the end pulls the
            // position back only if the later skips run past this bound.
            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("电气图数据块长度：" + uiDataBlockLength);

            //椭圆
            //椭圆中心X
            StreamPos = StreamPos + SizeOf4;
            // One SizeOf4 word after the length is skipped unread before the coordinates begin.
            // Each value comes back from ReadLength as a uint and is cast to int, so a stored
            // 0xFFFFFFFF becomes -1.
            int startX = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心X：" + startX);

            //椭圆中心Y
            int startY = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心Y：" + startY);
            //椭圆半径X
            int endX = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径X：" + endX);
            //椭圆半径Y
            int endY = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径Y：" + endY);
            //线型
            uint uiLineStyle = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线型：" + uiLineStyle);
            //线宽
            uint uiLineWidth = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线宽：" + uiLineWidth);
            //填充样式ID
            uint uiFillStyleID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式ID：" + uiFillStyleID);
            //填充样式特性ID
            uint uiFillStyleAttrID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式特性ID：" + uiFillStyleAttrID);

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);
            
            //参数化
            StreamPos = StreamPos + SizeOf4;
            // The parameter block is not interpreted: its length is read and its body is stepped
            // over. uiDataBlockLength is reused here, but the record's end was already saved in
            // uiNextDataBlockStartPos.
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                // Overshooting the bound resets the position to it. A position that stops short of
                // the bound is returned unchanged.
                StreamPos = uiNextDataBlockStartPos;
            }

            //SchEllipse椭圆
            SchEllipseGraph ellipse = new SchEllipseGraph();
            // The four values read above become StartPoint and EndPoint, and each radius is half
            // their difference using integer division. For example, start (10,20) and end (51,40)
            // give RadiusX 20 and RadiusY 10. An end smaller than the start gives a negative
            // radius.
            ellipse.PartType = "ellipse";
            ellipse.StartPoint = new float[] { startX, startY };
            ellipse.EndPoint = new float[] { endX, endY };
            ellipse.LineStyle = uiLineStyle.ToString();
            ellipse.LineWidth = (int)uiLineWidth;
            ellipse.RadiusX = (endX - startX) / 2;
            ellipse.RadiusY = (endY - startY) / 2;
            // Fill and hatch identifiers are stored as their decimal strings. Like the line style,
            // they are not resolved to names here.
            ellipse.FillStyle = uiFillStyleID.ToString();
            ellipse.HatchStyle = uiFillStyleAttrID.ToString();
            ellipse.Rotation = 0;
            ellipse.Mirror = false;
            // The ellipse goes to whichever library was added most recently. The library parsers
            // add their library before walking nested items so that shapes land in it.
            cSchProject.Libs.Last().Datas.Add(ellipse);

            return StreamPos;
        }

        //解析SPolygonInst
        static uint ParseSPolygonInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            // Parses a filled polygon: a style header and a point list, followed by the usual
            // colour and parameter blocks. It produces one closed SVG path on the newest library.
            // strPointList builds the path text while the points are read.
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SPOLYGONINST长度：" + uiDataBlockLength);
            // One word after the length is skipped unread, just as in the ellipse record. The end
            // bound on the line above uses the same formula.
            StreamPos = StreamPos + SizeOf4;

            int x, y;
           
            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);
            //线宽
            int iLineWidth = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线宽：" + iLineWidth);

            //填充样式ID
            uint iFillStyleID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式ID：" + iFillStyleID);

            //填充样式特性ID
            uint iFillStyleAttrID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式特性ID：" + iFillStyleAttrID);

            //点个数
            uint uiPointCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            // The point count is SizeOf2 wide. Each point that follows takes two SizeOf2 fields.
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCount);

            var lib = cSchProject.Libs.Last();
            SchSvgGraph svg = new SchSvgGraph();
            x = 0;
            y = 0;
            // Each point is stored Y first, then X, but is written out as "x,y". Every point after
            // the first is prefixed with " L". For example, Y=10,X=5 followed by Y=20,X=15 builds
            // "5,10 L15,20". A count of zero leaves the list empty.
            for (int i = 0; i < uiPointCount; i ++)
            {
                y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + y);

                x = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + x);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += x.ToString() + "," + y.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;

            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                // This is the same clamp as in the ellipse record, against the bound computed at
                // the start.
                StreamPos = uiNextDataBlockStartPos;
            }

            svg.PartType = "Svg";
            svg.LineStyle = iLineStyleIndex.ToString();
            svg.LineWidth = iLineWidth;
            svg.FillStyle = iFillStyleID.ToString();
            svg.HatchStyle = iFillStyleAttrID.ToString();
            svg.Rotation = 0;
            svg.Mirror = false;
            // The "M" prefix and " Z" suffix close the path, so the example becomes "M5,10 L15,20
            // Z". With no points the result is "M Z", and the graph is still added.
            svg.Svg = "M" + strPointList + " Z";
            lib.Datas.Add(svg);

            return StreamPos;
        }

        //解析SPolyline
        static uint ParseSPolyline(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
           
            // Parses an open polyline. It follows the polygon layout but has no fill or hatch
            // fields, and the path it builds is not closed.
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SPOLYLINE长度：" + uiDataBlockLength);
            // One word after the length is skipped unread before the line style.
            StreamPos += SizeOf4;

            int x, y;
            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);

            //线宽
            int iLineWidth = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线宽：" + iLineWidth);

            //点个数
            uint uiPointCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCount);

            y = 0;
            x = 0;
            SchSvgGraph svg = new SchSvgGraph();
            // The graph is placed in the newest library before its fields are filled. It is added
            // even when the point count is zero, and then its path is just "M".
            cSchProject.Libs.Last().Datas.Add(svg);
          
            // Points use the same Y-then-X order and " L" joining as the polygon loop.
            for (int i = 0; i < uiPointCount; i++)
            {  
                y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + y);

                x = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + x);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += x.ToString() + "," + y.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数整体参数化结构
            StreamPos = StreamPos + SizeOf4;

            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            svg.PartType = "Svg";
            svg.LineStyle = iLineStyleIndex.ToString();
            svg.LineWidth = iLineWidth;
            svg.Rotation = 0;
            svg.Mirror = false;
            // There is no trailing " Z", so the path stays open. Fill and hatch styles are not
            // assigned on this graph.
            svg.Svg = "M" + strPointList;

            return StreamPos;
        }

        //解析SText
        static uint ParseSText(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            // Parses a text record only to move past it. Its positions, radii, centres and two
            // attribute words are logged, the text bytes are skipped without decoding, and nothing
            // is added to the project.
            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SText长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("坐标X：" + iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("坐标Y：" + iPos_Y);

            int radius_x = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径X：" + radius_x);

            int radius_y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径Y：" + radius_y);

            int center_x = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心X：" + center_x);

            int center_y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心Y：" + center_y);

            uint uiTextAttr1 = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本属性1：" + uiTextAttr1);

            uint uiTextAttr2 = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本属性2：" + uiTextAttr2);

            //文本长度
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            // From here on, uiDataBlockLength holds the text length rather than the record length.
            // The record's end is still available in uiNextDataBlockStartPos.
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本长度：" + uiDataBlockLength);
            // The text bytes are stepped over unread. The same text length is then passed to
            // FindStartEndByte on the next call.
            StreamPos = StreamPos + uiDataBlockLength;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }
            // The returned position is never past the bound computed at the start of the record.
            return StreamPos;
        }

        //解析组合图形
        static uint ParseSSvgImage(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            // Parses a group of shapes. Unlike the other shape records, it keeps no end bound, so
            // the position it returns depends entirely on the nested parsers and the trailing
            // name. Its header order also differs: the colour and parameter blocks come first,
            // followed by a SizeOf2 X, a SizeOf2 Y and the child count.
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("SSvgImage长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            // The group's coordinates are only logged. They are not applied to the children, which
            // are added to the newest library with their own coordinates.
            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("坐标X：" + iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("坐标Y：" + iPos_Y);

            //子图形个数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("子图形个数：" + uiItemCount);

            // Each child starts with a type byte. That byte and the two bytes after it are stepped
            // over before dispatch, which is one byte more than ParseSEmbeddedItemStruct skips.
            for (int i = 0; i < uiItemCount; i++)
            {
                byte ucItemType = UsbData[StreamPos];
                StreamPos++;
                StreamPos++;
                StreamPos++;

                switch (ucItemType)
                {
                    case 0x28:
                        StreamPos = ReadRectInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x29:
                        StreamPos = ReadLineInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2a:
                        StreamPos = ReadArcInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2b:
                        StreamPos = ParseSRoundRectInst(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2c:
                        StreamPos = ParseSPolygonInst(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2d:
                        StreamPos = ParseSPolyline(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2e:
                        StreamPos = ReadTextFrameInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2f:
                        StreamPos = ParseSText(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x30:
                        // A nested group calls back into this method, so groups may nest as deeply
                        // as the data describes.
                        StreamPos = ParseSSvgImage(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x57:
                        StreamPos = ParseSSvgInst(UsbData, StreamPos, cSchProject);
                        break;
                    default:
                        // An unknown child type is skipped by its own length: the length word, the
                        // body, and one trailing SizeOf4 word. This is the same span that the
                        // known records use for their end bound. Nothing is added to the project
                        // for such a child.
                        uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
                        StreamPos += SizeOf4;
                        StreamPos += uiDataBlockLength;
                        StreamPos += SizeOf4;
                        break;
                }
            }

            //图形名称
            uint uiNameLen = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            // The group name has a SizeOf2 length and is decoded with Encoding.Default. That
            // encoding is UTF-8 on .NET Core and later, and the system ANSI code page on .NET
            // Framework. A zero length gives an empty string.
            string strName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiNameLen);
            StreamPos += uiNameLen;
            Console.WriteLine("图形名称：" + strName);
            // One extra byte after the name is stepped over. Every length-prefixed string in this
            // file is followed by such a byte.
            StreamPos++;
            return StreamPos;
        }

        //解析SSvgInst
        static uint ParseSSvgInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            // Parses a path instance: line style, width and a point list, with the same end bound
            // and clamp as the polyline record. Unlike the polyline, the graph is added only when
            // it has at least one point.
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SSvgInstPE_LEN长度：" + uiDataBlockLength);
            // One word after the length is skipped unread. The library is fetched before parsing
            // begins, so it must already exist.
            StreamPos += SizeOf4;

            SchPartLibData lib = cSchProject.Libs.Last();
            SchSvgGraph svg = new SchSvgGraph();

            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);

            //线宽
            uint uiLineWidth = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线宽：" + uiLineWidth);

            //点个数
            uint uiPointCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCount);

            int y = 0;
            int x = 0;
            // Points use the same Y-then-X order and " L" joining as the polygon and polyline
            // loops.
            for (int i = 0; i < uiPointCount; i++)
            {
                y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + y);

                x = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + x);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += x.ToString() + "," + y.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            svg.PartType = "Svg";
            svg.LineStyle = iLineStyleIndex.ToString();
            svg.LineWidth = (int)uiLineWidth;
            // x and y still hold the last point read, so StartPoint is the path's final vertex, or
            // (0,0) when there are no points. Rotation, Mirror and the fill fields are not
            // assigned here.
            svg.StartPoint = new float[] { x, y };
            svg.Svg = "M" + strPointList;
            // A record with zero points is still consumed up to its bound but produces no graph.
            if (uiPointCount > 0)
            {
                lib.Datas.Add(svg);
            }
            return StreamPos;
        }

        //解析器件图
        static uint ParseSEmbeddedItemStruct(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //图形对象类型
            if ((UsbData[StreamPos] != 0x57 && UsbData[StreamPos] > 0x30) || UsbData[StreamPos] < 0x28)
            {
                // Only the type bytes 0x28 through 0x30 and 0x57 are accepted. Anything else, such
                // as 0x27 or 0x31, returns the position unchanged. Because nothing is consumed, a
                // caller that loops over a count will call again at the same byte and get the same
                // result.
                return StreamPos;
            }
            // The type byte and the one byte after it are consumed here, so the shape parser
            // starts at the record's length field.
            byte ucItemType = UsbData[StreamPos];
            StreamPos++;

            //未知
            StreamPos++;

            // Every type that passes the guard has a case, so there is no default branch.
            switch (ucItemType)
            {
                case 0x28:
                    StreamPos = ReadRectInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x29:
                    StreamPos = ReadLineInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2a:
                    StreamPos = ReadArcInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2b:
                    StreamPos = ParseSRoundRectInst(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2c:
                    StreamPos = ParseSPolygonInst(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2d:
                    StreamPos = ParseSPolyline(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2e:
                    StreamPos = ReadTextFrameInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2f:
                    StreamPos = ParseSText(UsbData, StreamPos, cSchProject);
                    break;
                case 0x30:
                    StreamPos = ParseSSvgImage(UsbData, StreamPos, cSchProject);
                    break;
                case 0x57:
                    StreamPos = ParseSSvgInst(UsbData, StreamPos, cSchProject);
                    break;
            }
            return StreamPos;
        }

        //ParseSSchBaseItemDataInst(实例化外部参数)
        static uint ParseSSchBaseItemDataInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //外部参数类型
            if (UsbData[StreamPos] != 0x27)
            {
                // Reads one external parameter record tagged 0x27 and only moves past it: the ID,
                // position and option bytes are logged, and nothing is stored. Any other tag
                // returns the position unchanged, consuming nothing.
                return StreamPos;
            }
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            // Unlike the shape records, no word is skipped between the length and the colour
            // block, and no end bound is computed.
            Console.WriteLine("外部参数数据块长度：" + uiDataBlockLength);

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            uint uiParamId = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("外部参数ID：" + uiParamId);

            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            // The SizeOf2 coordinates are logged after a cast to short, so a raw 65535 prints as
            // -1. iPos_X itself keeps the unsigned value.
            Console.WriteLine("X：" + (short)iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("Y：" + (short)iPos_Y);

            // Three single option bytes follow. Each is read with a post-increment, so every read
            // advances the position by one.
            uint uiOption1 = UsbData[StreamPos++];
            Console.WriteLine("选项1：" + uiOption1);

            uint uiOption2 = UsbData[StreamPos++];
            Console.WriteLine("选项2：" + uiOption2);

            uint uiOption3 = UsbData[StreamPos++];
            Console.WriteLine("属性：" + uiOption3);

            //未知
            StreamPos++;
            // One unknown byte and a SizeOf2 field close the record.
            StreamPos = StreamPos + SizeOf2;
            return StreamPos;
        }

        //解析引脚
        static uint ParseSPartPin(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            // The condition reduces to the byte being 0x00. A zero byte is consumed on its own and
            // no pin is produced. Any other byte, whether 0x1a or not, is treated as a pin tag and
            // parsed.
            if (((UsbData[StreamPos] != 0x1a) && (UsbData[StreamPos] == 0x00))
             )
            {
                StreamPos += 1;
                return StreamPos;
            }

            // After the tag, the layout matches the shape records: the length, one skipped word,
            // the colour block, and then a skipped parameter block.
            StreamPos++;
            //Pin长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("PinLength长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //数据块长度
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            StreamPos = StreamPos + uiDataBlockLength;

            //引脚子名长度
            uint uiNameLen = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("引脚子名长度：" + uiNameLen);
            // The pin name has a SizeOf2 length, is decoded with Encoding.Default, and is followed
            // by one extra byte that is skipped.
            string pinName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiNameLen);

            StreamPos = StreamPos + uiNameLen;

            StreamPos++;
            Console.WriteLine("引脚子名是：" + pinName);
            
            // The endpoint and electrical hot-spot coordinates are four SizeOf4 fields, each cast
            // to int so they can be negative.
            int iEnd_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("端点坐标X：" + iEnd_X);

            int iEnd_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("端点坐标Y：" + iEnd_Y);

            int iHot_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气热点坐标X：" + iHot_X);

            int iHot_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气热点坐标Y：" + iHot_Y);

            //other
            StreamPos = StreamPos + SizeOf2;

            //所属标记
            uint usNetMark = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("所属标记：" + usNetMark);

            //电气类型
            uint eNetKind = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气类型：" + eNetKind);

            // One unread word sits between the electrical type and the sub-item count.
            StreamPos = StreamPos + SizeOf4;

            //子部件个数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
           
            var lib = cSchProject.Libs.Last();
            SchLibPinGraph pin = new SchLibPinGraph();
            pin.PartType = "Pin";
            pin.PinName = pinName;
            // The pin type is the string GetPinTypeString returns for eNetKind, followed by
            // suffixes from usNetMark. Bit 0 chooses "-input-" or "-output-", bit 1 appends
            // "high", and bit 2 appends "low". A mark of 0x0006 adds "-output-highlow", and 0x0001
            // adds "-input-".
            pin.PinType = GetPinTypeString(eNetKind);
            if ((usNetMark & 0x0001) != 0)
            {
                pin.PinType += "-input-";
            }
            else
            {
                pin.PinType += "-output-";
            }
            if ((usNetMark & 0x0002) != 0)
            {
                pin.PinType += "high";
            }
            if ((usNetMark & 0x0004) != 0)
            {
                pin.PinType += "low";
            }
            // StartPoint is the hot spot, and EndPoint is the other end of the pin.
            pin.StartPoint = new float[2] { iHot_X, iHot_Y };
            pin.EndPoint = new float[2] { iEnd_X, iEnd_Y };
            pin.Rotation = 0;
            // Rotation depends on where the endpoint sits relative to the hot spot. An endpoint to
            // the right on the same row gives 180, a larger Y on the same column gives 90, and a
            // smaller Y gives 270. Every other case stays 0, including an endpoint to the left, a
            // diagonal pin, or coincident points. For example, hot (0,0) with end (0,-30) gives
            // 270.
            if (iEnd_X > iHot_X && iEnd_Y == iHot_Y)
            {
                pin.Rotation = 180;
            }
            else if (iEnd_X == iHot_X && iEnd_Y > iHot_Y)
            {
                pin.Rotation = 90;
            }
            else if (iEnd_X == iHot_X && iEnd_Y < iHot_Y)
            {
                pin.Rotation = 270;
            }
            pin.Mirror = false;

            // The pin is added before its sub-items are read. Those sub-items are only consumed
            // and are not attached to the pin.
            lib.Datas.Add(pin);

            //子部件
            for (int index = 0; index < uiItemCount; index++)
            {
                // A sub-item is consumed only if it starts with the 0x27 tag. Otherwise the
                // position does not move.
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            return StreamPos;
        }

        //解析并生成器件库
        static uint ParseSchSymLib(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x18)
            {
                // With the wrong tag, nothing is consumed and no library is added.
                return StreamPos;
            }
            // Reads a symbol library record tagged 0x18. It creates a new SchPartLibData and fills
            // it from nested shapes, pins, parameters, four trailing strings and an option byte.
            StreamPos = StreamPos + SizeOf1;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图主数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //解析电气图包名
            uint uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            // The package name is decoded with Encoding.Default. An empty name still creates a
            // library.
            String strPackageName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);

            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("电气图包名：" + strPackageName);
            StreamPos++;

            //取器件库属性
            SchPartLibData lib = null;

            // lib is set to null just above, so this branch runs on every call. Each call adds a
            // new library rather than reusing an existing one with the same name.
            if (lib == null)
            {
                //添加一个新的器件类
                lib = new SchPartLibData();
                // Dots are removed only for PackageName. For example, "A.B" becomes "AB", while
                // PartLibId keeps "A.B".
                lib.PackageName = strPackageName.Replace(".", string.Empty);
                // The symbol's name as read is its id: a placed part names it as its LibReference.
                lib.PartLibId = strPackageName;
                lib.PartIndex = 0;
                lib.Type = "Ellipse";
                // From this point the new library is Libs.Last(), which is where the nested shape
                // and pin parsers below add their graphs.
                cSchProject.Libs.Add(lib);

            }

            //PartSource
            uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);
            StreamPos += uiStringLength;

            Console.WriteLine("ParSource：" + strPartSource);

            lib.PartSource = strPartSource;

            StreamPos++;

            //添加器件属性
            uint uiAttrCount = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            //组图数据块数
            ushort usItemCount = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            // The embedded shape count is a SizeOf2 field that follows a SizeOf4 attribute count.
            StreamPos += SizeOf2;

            //器件图份数	
            for (uint i = 0; i < usItemCount; i++)
            {
                // Each iteration handles one embedded shape; the accepted type bytes are listed in
                // ParseSEmbeddedItemStruct.
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            // One unread word separates the shapes from the bounding box fields.
            StreamPos += SizeOf4;

            //器件包围盒边宽度		
            ushort usWidth = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度		
            ushort usHeight = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);	

            //电气引脚个数
            ushort usPinCount = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            // The bounding box is anchored at the origin, so a width of 120 and a height of 80
            // give {0, 0, 120, 80}. It is set before the pin count field is stepped past.
            lib.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };

            StreamPos += SizeOf2;


            for (int pin_idx = 0; pin_idx < usPinCount; pin_idx++)
            {
                // A zero byte in a pin slot uses up one iteration but adds no pin.
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            //解析器件参数个数
            uint uiParamCount = ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;

            for (int i = 0; i < uiParamCount; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            // ValueVisable is turned on only when there are two or more parameters. Zero or one
            // parameter leaves it false.
            if (uiParamCount > 1)
            {
                lib.ValueVisable = true;
            }
            else
            {
                lib.ValueVisable = false;
            }
            //解析EDA符号
            ushort usStringLength = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            // Four strings follow, in this order: EDA symbol, function description, PinNumber
            // prefix and value. Each has a SizeOf2 length, bytes decoded with Encoding.Default,
            // and one extra byte.
            StreamPos += SizeOf2;
            String strEDA_Symbol = Encoding.Default.GetString(UsbData, (int)StreamPos, usStringLength);

            StreamPos += usStringLength;
            StreamPos++;

            Console.WriteLine("EDA符号：" + strEDA_Symbol);

            //EDA功能描述
            usStringLength = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strEDA_Function = Encoding.Default.GetString(UsbData, (int)StreamPos, usStringLength);

            StreamPos += usStringLength;
            StreamPos++;

            Console.WriteLine("EDA功能描述：" + strEDA_Function);

            //PinNumber前缀
            usStringLength = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strPinSymbol = Encoding.Default.GetString(UsbData, (int)StreamPos, usStringLength);

            StreamPos += usStringLength;
            StreamPos++;

            Console.WriteLine("PinNumber前缀：" + strPinSymbol);

            //Value值
            usStringLength = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strEDA_value = Encoding.Default.GetString(UsbData, (int)StreamPos, usStringLength);

            StreamPos += usStringLength;
            StreamPos++;

            Console.WriteLine("Value值：" + strEDA_value);

            //特殊选项
            uint ucSpecialOption = UsbData[StreamPos++] & 0x07u;

            //引脚名
            uint uiPinNameOption = ucSpecialOption & 0x00000001u;
            // Only the low three bits of the option byte are kept. Bit 0 controls pin-name
            // visibility and bit 2 controls pin-number visibility; bit 1 is kept by the mask but
            // never read. For 0x0D the masked value is 5, so both flags are 1. For 0x02 both flags
            // are 0.
            if (uiPinNameOption == 1)
            {
                Console.WriteLine("引脚名要显示，脚名要显示");
            }

            //引脚号
            uint uiPinNumberOption = (ucSpecialOption & 0x00000004u) >> 2;
            if (uiPinNumberOption == 0)
            {
                Console.WriteLine("引脚号不显示，引脚号设为不显示");
            }

            // One more byte after the options closes the record.
            StreamPos++;
            // The PinNumber-prefix string becomes PartPrefix. An empty value string falls back to
            // "U?".
            lib.PartPrefix = strPinSymbol;
            lib.Value = strEDA_value;
            lib.PinNumberVisable = uiPinNumberOption == 1;
            lib.PinNameVisable = uiPinNameOption == 1;
            if (strEDA_value.Length == 0)
            {
                lib.Value = "U?";
            }

            return StreamPos;
        }

        //解析实例化主数据
        static uint ParseSSchSymLibInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x21)
            {
                // Any tag other than 0x21 returns the position unchanged without adding a library.
                return StreamPos;
            }
            // The layout from here through PartSource matches ParseSchSymLib. It is followed by a
            // SizeOf4 attribute that is only logged.
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化主数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPackageName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);

            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("电气图实例化包名：" + strPackageName);
            StreamPos++;

            //PartSource
            uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);
            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData lib = null;
            // As in ParseSchSymLib, lib is always null here. A new library of type "SymLibInst" is
            // therefore appended on every call and becomes Libs.Last() for the items and pins
            // below.
            if (lib == null)
            {
                //添加一个新的器件类
                lib = new SchPartLibData();
                lib.PackageName = strPackageName.Replace(".", string.Empty);
                lib.PartLibId = strPackageName;
                lib.Type = "SymLibInst";
                lib.PartIndex = 0;
                cSchProject.Libs.Add(lib);
            }
            lib.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            // From the item loop onward, the layout matches ParseSchSymLib up to the parameters.
            // This record has no EDA strings or option byte after them.
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            // The bounding box is anchored at the origin, as in ParseSchSymLib.
            lib.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiParamCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiParamCount; i++)
            { 
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiParamCount > 1)
            {
                lib.ValueVisable = true;
            }
            else
            {
                lib.ValueVisable = false;
            }
            // Value is the package name as read, with its dots kept. ParseSchSymLib instead uses
            // its value string.
            lib.Value = strPackageName;
            return StreamPos;
        }

        //解析实例化从数据
        static uint ParseSSchSymLibInst_embedded(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x22)
            {
                // Any tag other than 0x22 returns the position unchanged without adding a library.
                return StreamPos;
            }
            // The layout and steps match ParseSSchSymLibInst. The only differences are the
            // library's Type and PinNumberVisable being set to true.
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化从数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            String strPackageName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);

            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("电气图从数据包名：" + strPackageName);
            StreamPos++;

            //PartSource
            uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);
            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData lib = null;
            if (lib == null)
            {
                //添加一个新的器件类
                lib = new SchPartLibData();
                lib.PackageName = strPackageName.Replace(".", string.Empty);
                lib.PartLibId = strPackageName;
                lib.PartIndex = 0;
                lib.Type = "SymLibInstEmbedded";
                lib.PinNumberVisable = true;
                // The library is added before the embedded shapes are parsed, so they attach to it
                // through Libs.Last().
                cSchProject.Libs.Add(lib);
            }
            lib.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            // The bounding box is anchored at the origin, with width and height taken from the two
            // SizeOf2 fields.
            lib.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiParamCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiParamCount; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiParamCount > 1)
            {
                lib.ValueVisable = true;
            }
            else
            {
                lib.ValueVisable = false;
            }
            // Value is the package name with its dots kept, as in ParseSSchSymLibInst.
            lib.Value = strPackageName;
            return StreamPos;
        }

        //解析实例化图参数
        static uint ParseSSchSymLibPart(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x23)
            {
                // Any tag other than 0x23 returns the position unchanged without adding a library.
                return StreamPos;
            }
            // The layout and steps match ParseSSchSymLibInst. The library gets Type "SymLibPart"
            // and has PinNumberVisable set to true.
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化图参数长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPackageName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);

            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("电气图参数包名：" + strPackageName);
            StreamPos++;

            //PartSource
            uiStringLength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiStringLength);
            StreamPos = StreamPos + uiStringLength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData lib = null;
            if (lib == null)
            {
                //添加一个新的器件类
                lib = new SchPartLibData();
                lib.PackageName = strPackageName.Replace(".", string.Empty);
                lib.PartLibId = strPackageName;
                lib.PartIndex = 0;
                lib.Type = "SymLibPart";
                lib.PinNumberVisable = true;
                // The library is added before any nested item is read, so shapes and pins from
                // this record go into it.
                cSchProject.Libs.Add(lib);
            }
            lib.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            lib.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiParamCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiParamCount; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiParamCount > 1)
            {
                lib.ValueVisable = true;
            }
            else
            {
                lib.ValueVisable = false;
            }
            // Value is the package name with its dots kept, as in the other two instance parsers.
            lib.Value = strPackageName;
            return StreamPos;
        }
    }
}
