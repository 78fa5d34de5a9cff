/*
 * Parses records of a binary schematic file into the SchProject model. Each Find method takes the
 * byte array and an index at a record, and reads little-endian fields through ReadLength. Most
 * then append a new graph object to the last page's Parts list, and every one returns the advanced
 * index so the caller can continue from there. Most record layouts end the same way:
 * FindStartEndByte locates a four-byte marker within the record's declared length, and the index
 * then steps over the marker, over a 4-byte length, over that many bytes and over 8 more.
 * FindParameters adds nothing; it edits the part added most recently, so it must run after the
 * record that created that part. Every decoded field is also echoed to the console, and Paint is
 * one SkiaSharp stroke paint shared by all callers.
 */
using System;
using System.Linq;
using System.Text;
using DranoTro.Model;
using SkiaSharp;

namespace DranoTro
{
    public static partial class DsnGlobal
    {
        /// <summary>
        /// Shared by every user of DsnGlobal, so changing a property here changes drawing for all
        /// later callers; StrokeWidth 0 asks Skia for a hairline stroke, one device pixel wide at
        /// any scale.
        /// </summary>
        public static SKPaint Paint = new SKPaint()
        {
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round,
            StrokeWidth = 0f,
            Color = SKColors.White,
            IsStroke = true,
            TextAlign = SKTextAlign.Center,
            TextSize = 12f,
            IsAntialias = true
        };

        /// <summary>
        /// 查找四个尾字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static uint FindStartEndByte(byte[] bytes, uint currentIndex, uint length)
        {
            // Scans at most length bytes from currentIndex and returns the index of the marker's
            // first byte. When the marker is absent, it returns currentIndex - 4, so the caller's
            // usual "+= 4" leaves the index where the search began.
            for (uint i = currentIndex; i < (currentIndex + length); ++i)
            {
                // Stops once four or fewer bytes remain, so i + 3 never passes the array end; with
                // 100 bytes the search ends at i = 96, and with fewer than 4 bytes it ends at
                // once.
                if (i >= (bytes.Length - 4))
                    return currentIndex - 4;

                if (bytes[i] == 255 && bytes[i + 1] == 228 && bytes[i + 2] == 92 && bytes[i + 3] == 57)
                    return i;
            }
            return currentIndex - 4;
        }

        /// <summary>
        /// 按低字节在前的顺序读取无符号整数
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static uint ReadLength(byte[] bytes, uint currentIndex, uint len)
        {
            // The byte at the highest address is taken first and shifted up, so 34 12 with len 2
            // gives 0x12, then 0x1200 + 0x34 = 0x1234. A len above 4 shifts the earliest bytes out
            // of the 32-bit result.
            uint length = 0;
            for (int j = 0; j < len; ++j)
            {
                length <<= 8;
                length += bytes[currentIndex + len - j - 1];
            }
            return length;
        }

        /// <summary>
        /// 查询参数
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindParameters(byte[] bytes, uint currentIndex, SchProject project)
        {
            // Parameter records start with the tag byte 0x27; any other byte returns the index
            // untouched, so the caller can try another parser at the same place.
            SchPartData part;
            //--part spec------------------
            if (bytes[currentIndex] != 0x27)
                return currentIndex;
            currentIndex++;
            uint startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"part spec:"}{startlen}");
            // The 4-byte length read above bounds the marker search; with the following +4 the
            // index either passes the marker or, if none was found, stays where it was.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;//跳过四个结尾字节
            //--变量ID-------------------
            uint idlen = ReadLength(bytes, currentIndex, 4);
            // A length-prefixed variable ID is stepped over without being read.
            currentIndex += 4;
            currentIndex += idlen;
            //--参数ID-------
            uint propertyId = ReadLength(bytes, currentIndex, 4);
            // This 4-byte ID is looked up in project.PropertyDict below to decide which field of
            // the part receives the offset.
            currentIndex += 4;
            Console.WriteLine($"\t{"当前参数变量ID:"}{propertyId}");
            //当前参数的位置偏移
            int x1 = (short)ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"X1:"}{(short)x1}");
            int y1 = (short)ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"Y1:"}{(short)y1}");
            //unknow-----------------
            uint unknow = bytes[currentIndex++];
            Console.WriteLine($"\t{"unknow:"}{unknow}");
            unknow = bytes[currentIndex++];
            Console.WriteLine($"\t{"unknow2:"}{unknow}");
            unknow = bytes[currentIndex++];
            Console.WriteLine($"\t{"unknow3:"}{unknow}");
            currentIndex += 2;
            currentIndex++;
            // The offset belongs to the last part on the last page; if project is null or that
            // part is not a SchPartData, the record is still consumed and the index returned.
            // Pages.Last() and Parts.Last() throw InvalidOperationException on empty lists.
            part = project?.Pages.Last().Parts.Last() as SchPartData;
            if (part == null)
                return currentIndex;

            string propertyName;
            // An ID missing from the dictionary leaves propertyName null, which matches neither
            // check, so nothing is written. nameof yields the bare names "Reference" and "Value",
            // which the dictionary strings must equal exactly; x1 = -10, y1 = 25 is stored as
            // "-10,25".
            project.PropertyDict.TryGetValue(propertyId, out propertyName);

            //当参数为设计者标识时
            if (propertyName == nameof(part.Propertys.Reference))
                part.Propertys.Reference = x1 + "," + y1;

            //当参数为零件型号等信息时
            if (propertyName == nameof(part.Propertys.Value))
                part.Propertys.Value = x1 + "," + y1;

            return currentIndex;
        }


        /// <summary>
        /// 查询文本
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindText(byte[] bytes, uint currentIndex, SchProject project)
        {
            // Text records start with the tag byte 0x31; otherwise the index is returned
            // unchanged.
            if (bytes[currentIndex] != 0x31)
                return currentIndex;
            currentIndex++;
            uint startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"part spec:"}{startlen}");

            // Moves to the end marker within startlen bytes; the 4-byte length after the marker
            // names a block that is skipped unread.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            uint length = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += length;
            // Coordinates are 4-byte values cast to int, so 0xFFFFFFFF reads as -1.
            int x1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            int y1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            // Of these three 4-byte fields only the second is used, as a count of quarter turns
            // for Rotation.
            uint unknow = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"unknow:"}{unknow}");
            uint unknow2 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"unknow2:"}{unknow2}");
            uint unknow3 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"unknow3:"}{unknow3}");
            // The text length is a 2-byte count, so at most 65535 bytes. Encoding.Default depends
            // on the runtime: UTF-8 on .NET Core, the system ANSI code page on .NET Framework.
            length = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            string text = Encoding.Default.GetString(bytes, (int)currentIndex, (int)length);
            currentIndex += length;
            Console.WriteLine($"\t{"文本："}{text}");
            // One byte after the text is skipped.
            currentIndex++;

            var graph = new SchTextGraph();
            project.Pages.Last().Parts.Add(graph);
            graph.PartType = nameof(SchTextGraph);
            graph.Text = text;
            graph.StartPoint = new float[2] { x1, y1 };
            // E.g. unknow2 = 1 gives 90 and 3 gives 270; there is no range check, so 5 gives 450.
            graph.Rotation = (int)unknow2 * 90;
            return currentIndex;
        }


        /// <summary>
        /// 查找文本框
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindTextFrameGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchTextGraph graph;
            // No tag byte is checked; the index must already point at the record's 4-byte length.
            uint startlen = ReadLength(bytes, currentIndex, 4);
            startlen += 8;
            currentIndex += 4;
            Console.WriteLine($"\t{"文本框:"}{startlen}");
            // Worked example: a length of 100 read at index 10 gives startlen 108, currentIndex 14
            // and endIndex 14 + 108 + 4 = 126. This caps the final position so the trailer skip
            // below cannot run past the frame.
            uint endIndex = currentIndex + startlen + 4;
            // Four bytes are skipped before the coordinates.
            currentIndex += 4;
            // Six 4-byte values follow: ux,uy are only logged, x,y becomes StartPoint and x1,y1
            // becomes EndPoint.
            int ux = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{ux}");
            int uy = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{uy}");
            int x1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            int y1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            int x = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x:"}{x}");
            int y = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y:"}{y}");
            // Two bytes are logged and two more skipped before the 2-byte text length.
            uint unknow = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"unknow:"}{unknow}");
            currentIndex += 2;
            uint length = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            string text = Encoding.Default.GetString(bytes, (int)currentIndex, (int)length);
            currentIndex += length;
            // One byte after the text is skipped.
            currentIndex++;
            Console.WriteLine($"\t{"text:"}{text}");
            // The marker search reuses startlen, including the 8 added above.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            // E.g. a computed index of 140 against endIndex 126 returns 126.
            if (currentIndex > endIndex)
                currentIndex = endIndex;

            graph = new SchTextGraph();
            project.Pages.Last().Parts.Add(graph);
            // PartType is a literal string, so this frame is a SchTextGraph object tagged
            // "SchTextFrameGraph" rather than a distinct class.
            graph.PartType = "SchTextFrameGraph";
            graph.StartPoint = new float[2] { x, y };
            graph.EndPoint = new float[2] { x1, y1 };
            graph.Text = text;
            graph.Rotation = 0;
            graph.Mirror = false;
            return currentIndex;
        }


        /// <summary>
        /// 查找线性图形
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindLineGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchLineGraph graph;
            uint startlen;
            //--begin------------------
            RecordStyle style = RecordStyle.styleMax;
            // The record length selects the layout: 24 gives style0, 32 gives style1, and any
            // other length keeps styleMax.
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"线段:"}{startlen}");
            // Four bytes after the length are skipped.
            currentIndex += 4;
            if (startlen == 24)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 32)
            {
                style = RecordStyle.style1;
            }
            int x = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x:"}{x}");
            int y = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y:"}{y}");
            int x1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            int y1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            // CompareTo on an enum compares underlying values, so these two extra 4-byte fields
            // are read only when style's value is above style1's; they are logged and discarded.
            if (style.CompareTo(RecordStyle.style1) > 0)
            {
                uint unknow = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"unknow:"}{unknow}");
                uint unknow1 = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"unknow1:"}{unknow1}");
            }
            // The marker search starts after the fields read, bounded by the record length; the
            // length-prefixed trailer and 8 more bytes are then skipped.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            graph = new SchLineGraph();
            project.Pages.Last().Parts.Add(graph);

            graph.PartType = nameof(SchLineGraph);//零件类型
            graph.StartPoint = new float[2] { x, y };//起始一端的坐标点
            graph.EndPoint = new float[2] { x1, y1 };//结束一端的坐标点
            // Line style and width are fixed defaults here; no record field feeds them.
            graph.LineStyle = "0";//线的样式
            graph.LineWidth = 0;//线的宽度
            graph.Rotation = 0;//零件旋转角度
            graph.Mirror = false;//零件是否镜像
            return currentIndex;
        }


        /// <summary>
        /// 查找矩形框
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindBoxGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchBoxGraph graph;
            uint startlen;
            //--beign------------------
            RecordStyle style = RecordStyle.styleMax;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            // Worked example: startlen 32 at index 100 gives currentIndex 104, and endIndex = 32 +
            // 104 + 4 + 8 = 148.
            uint endIndex = startlen + currentIndex + 4 + 8;
            Console.WriteLine($"\t{"矩形:"}{startlen}");
            currentIndex += 4;
            if (startlen == 24)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 32)
            {
                style = RecordStyle.style1;
            }
            int x = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x:"}{x}");
            int y = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y:"}{y}");
            int x1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            int y1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            // Defaults used when the layout carries no such fields: line style 0, width 0, fill
            // style 1, hatch 0.
            uint lineStyle = 0;
            uint lineWidth = 0;
            uint fillStyle = 1;
            uint hatchStyle = 0;
            // With >= 0, style1 and above carry line style and width; the next block adds fill and
            // hatch only when style's enum value is at least style2's, and no length here maps to
            // style2.
            if (style.CompareTo(RecordStyle.style1) >= 0)
            {
                lineStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineStyle:"}{lineStyle}");
                lineWidth = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineWidth:"}{lineWidth}");
            }
            if (style.CompareTo(RecordStyle.style2) >= 0)
            {
                fillStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"FillStyle:"}{fillStyle}");
                hatchStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"HatchStyle:"}{hatchStyle}");
            }
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            // Clamps the trailer skip to endIndex, e.g. 160 against 148 returns 148.
            if (currentIndex > endIndex)
                currentIndex = endIndex;

            graph = new SchBoxGraph();
            project.Pages.Last().Parts.Add(graph);
            graph.PartType = nameof(SchBoxGraph);
            graph.StartPoint = new float[2] { x, y };
            graph.EndPoint = new float[2] { x1, y1 };
            // The numeric codes are stored as decimal strings, e.g. 1 becomes "1".
            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.FillStyle = fillStyle.ToString();
            graph.HatchStyle = hatchStyle.ToString();
            graph.Rotation = 0;
            graph.Mirror = false;
            return currentIndex;
        }


        /// <summary>
        /// 查找圆弧并创建svg字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindSvgGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchSvgGraph graph;
            uint startlen;
            //--beign------------------
            RecordStyle style = RecordStyle.styleMax;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"椭圆:"}{startlen}");
            currentIndex += 4;
            // Arc records use 40 for style0 and 48 for style1, eight bytes more than lines and
            // boxes, to hold the extra pair of points.
            if (startlen == 40)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 48)
            {
                style = RecordStyle.style1;
            }
            // x,y and x1,y1 act as opposite corners of the ellipse's bounding box; startX,startY
            // and endX,endY are the arc's end points.
            int x = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"L-x:"}{x}");
            int y = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"L-y:"}{y}");
            int x1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"R-x:"}{x1}");
            int y1 = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"R-y:"}{y1}");
            int startX = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"C-x:"}{startX}");
            int startY = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"C-y:"}{startY}");
            int endX = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"C-x1:"}{endX}");
            int endY = (int)ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"C-y1:"}{endY}");
            // E.g. corners (0,0) and (100,60) give center (50,30) and radii 50 and 30; integer
            // division drops halves, so a width of 101 still gives radius 50.
            int centerX = (x + x1) / 2;
            int centerY = (y + y1) / 2;
            int radiusX = x > x1 ? (x - x1) / 2 : (x1 - x) / 2;
            int radiusY = y > y1 ? (y - y1) / 2 : (y1 - y) / 2;
            // Atan2 angles lie in -180..180 degrees, so their difference spans -360..360; start at
            // 170 and end at -170 give -340, absolute 340, so largeArc is 1, while 10 to 100 gives
            // 90 and keeps 0.
            int largeArc = 0;
            //两端点相对圆心的角度差大于180度时取大弧
            if (Math.Abs((float)((Math.Atan2(endY - centerY, endX - centerX) - Math.Atan2(startY - centerY, startX - centerX)) * 180 / Math.PI)) > 180)
                largeArc = 1;
            uint lineStyle = 0;
            uint lineWidth = 0;
            if (style.CompareTo(RecordStyle.style1) >= 0)
            {
                lineStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineStyle:"}{lineStyle}");
                lineWidth = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineWidth:"}{lineWidth}");
            }
            // The marker search follows the optional style fields; the trailer and 8 bytes are
            // skipped as in the other shapes.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            graph = new SchSvgGraph();
            project.Pages.Last().Parts.Add(graph);
            graph.PartType = nameof(SchSvgGraph);
            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.StartPoint = new float[2] { x, y };
            graph.EndPoint = new float[2] { x1, y1 };
            graph.Rotation = 0;
            graph.Mirror = false;
            // SVG path: move to the start, then an elliptical arc with x-axis rotation 0, the
            // computed large-arc flag and sweep flag 0 to the end, e.g. "M 100,30 A 50,30 0 1 0
            // 0,30".
            graph.Svg = "M " + startX + "," + startY + " A " + radiusX + "," + radiusY + " 0 " + largeArc + " 0 " + endX + "," + endY;
            return currentIndex;
        }


        /// <summary>
        /// 查找椭圆图形
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindEllipseGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchEllipseGraph graph;
            uint startlen;
            //--beign------------------
            RecordStyle style = RecordStyle.styleMax;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"椭圆:"}{startlen}");
            currentIndex += 4;
            // Lengths 24, 32 and 40 map to style0, style1 and style2, so only a 40-byte ellipse
            // also carries fill and hatch style.
            if (startlen == 24)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 32)
            {
                style = RecordStyle.style1;
            }
            else if (startlen == 40)
            {
                style = RecordStyle.style2;
            }
            // Coordinates are kept as uint here and converted straight to float for the points.
            uint x = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x:"}{x}");
            uint y = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y:"}{y}");
            uint x1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            uint y1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            uint lineStyle = 0;
            uint lineWidth = 0;
            uint fillStyle = 1;
            uint hatchStyle = 0;
            if (style.CompareTo(RecordStyle.style1) >= 0)
            {
                lineStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineStyle:"}{lineStyle}");
                lineWidth = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineWidth:"}{lineWidth}");
            }
            if (style.CompareTo(RecordStyle.style2) >= 0)
            {
                fillStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"FillStyle:"}{fillStyle}");
                hatchStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"HatchStyle:"}{hatchStyle}");
            }
            // Same trailer handling as the other shapes, starting after whichever optional fields
            // were read.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            graph = new SchEllipseGraph();
            project.Pages.Last().Parts.Add(graph);
            graph.PartType = nameof(SchEllipseGraph);
            graph.StartPoint = new float[2] { x, y };
            graph.EndPoint = new float[2] { x1, y1 };
            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.FillStyle = fillStyle.ToString();
            graph.HatchStyle = hatchStyle.ToString();
            graph.Rotation = 0;
            graph.Mirror = false;
            return currentIndex;
        }


        /// <summary>
        /// 查找多边形
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindPolygonGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchSvgGraph graph;
            string svg = string.Empty;
            // Length 24 gives style0 and 32 gives style1; the optional style fields come before
            // the vertex list.
            uint startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"多边形:"}{startlen}");
            currentIndex += 4;
            RecordStyle style = RecordStyle.styleMax;
            if (startlen == 24)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 32)
            {
                style = RecordStyle.style1;
            }
            uint lineStyle = 0;
            uint lineWidth = 0;
            uint fillStyle = 1;
            uint hatchStyle = 0;
            if (style.CompareTo(RecordStyle.style1) >= 0)
            {
                lineStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineStyle:"}{lineStyle}");
                lineWidth = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineWidth:"}{lineWidth}");
            }
            if (style.CompareTo(RecordStyle.style2) >= 0)
            {
                fillStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"FillStyle:"}{fillStyle}");
                hatchStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"HatchStyle:"}{hatchStyle}");
            }
            // A 2-byte vertex count; each vertex takes four bytes, y first and then x, so a count
            // of 3 covers 12 bytes.
            uint count = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"Number of Vertiecs:"}{count}");
            // The graph is added to the page before its vertices are parsed and is filled in
            // afterwards.
            graph = new SchSvgGraph();
            project.Pages.Last().Parts.Add(graph);
            graph.PartType = nameof(SchSvgGraph);

            int x = 0, y = 0;
            // Vertices (10,20) and (30,40) build ",10,20 L ,30,40", which is later wrapped as "M
            // ,10,20 L ,30,40 Z"; a count of 0 leaves "M  Z".
            for (int i = 0; i < count; ++i)
            {
                y = (int)ReadLength(bytes, currentIndex, 2);
                currentIndex += 2;
                Console.WriteLine($"\t{"y:"}{y}");
                x = (int)ReadLength(bytes, currentIndex, 2);
                currentIndex += 2;
                Console.WriteLine($"\t{"x:"}{x}");

                if (i > 0)
                    svg += " L ";

                svg += "," + x + "," + y;
            }

            // The marker search starts after the last vertex.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.FillStyle = fillStyle.ToString();
            graph.HatchStyle = hatchStyle.ToString();
            graph.Rotation = 0;
            graph.Mirror = false;
            // The trailing Z closes the outline back to the first vertex.
            graph.Svg = "M " + svg + " Z";

            return currentIndex;
        }


        /// <summary>
        /// 栅格多边形
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindPolygonGridGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            SchSvgGraph graph;
            string svg = string.Empty;
            uint startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"栅格多边形:"}{startlen}");
            currentIndex += 4;
            RecordStyle style = RecordStyle.styleMax;
            if (startlen == 24)
            {
                style = RecordStyle.style0;
            }
            else if (startlen == 32)
            {
                style = RecordStyle.style1;
            }
            uint lineStyle = 0;
            uint lineWidth = 0;
            // This layout carries only line style and width, with no fill or hatch fields.
            if (style.CompareTo(RecordStyle.style1) >= 0)
            {
                lineStyle = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineStyle:"}{lineStyle}");
                lineWidth = ReadLength(bytes, currentIndex, 4);
                currentIndex += 4;
                Console.WriteLine($"\t{"LineWidth:"}{lineWidth}");
            }
            uint count = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            // As with polygons, the graph joins the page before its vertices are read.
            graph = new SchSvgGraph();
            project.Pages.Last().Parts.Add(graph);
            Console.WriteLine($"\t{"Number of Vertiecs:"}{count}");

            int x = 0, y = 0;
            for (int i = 0; i < count; ++i)
            {
                y = (int)ReadLength(bytes, currentIndex, 2);
                currentIndex += 2;
                Console.WriteLine($"\t{"y:"}{y}");
                x = (int)ReadLength(bytes, currentIndex, 2);
                currentIndex += 2;
                Console.WriteLine($"\t{"x:"}{x}");

                if (i > 0)
                    svg += " L ";

                svg += $",{x},{y}";
            }
            graph.PartType = nameof(SchSvgGraph);
            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.Rotation = 0;
            graph.Mirror = false;
            // No Z is appended, so the path stays an open polyline.
            graph.Svg = "M " + svg;

            // The trailer is skipped after the graph is filled; the order is free because the
            // graph is set from locals only.
            currentIndex = FindStartEndByte(bytes, currentIndex, startlen);
            currentIndex += 4;
            startlen = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += startlen;
            currentIndex += 8;

            return currentIndex;
        }


        /// <summary>
        /// 查找图片
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindPicGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            //-blong----------------------
            uint picBlong = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\tBlong:{picBlong}");
            // Four bytes after the length are skipped.
            currentIndex += 4;
            SchPicGraph graph;
            //-start point------------
            uint x = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x:"}{x}");
            uint y = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y:"}{y}");
            //-end point------------
            uint x1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"x1:"}{x1}");
            uint y1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"y1:"}{y1}");
            //-rectangle corner-----
            uint cx = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"cx:"}{cx}");
            uint cy = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"cy:"}{cy}");
            // These corner values, with cx and cy above, are logged but never stored on the graph.
            uint cx1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"cx1:"}{cx1}");
            uint cy1 = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"cy1:"}{cy1}");
            // The 4-byte length of the embedded image data.
            uint length = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"length:"}{length}");
            // E.g. 500 bytes left and a length of 600 throws IndexOutOfRangeException before
            // anything is added to the page.
            if (length > bytes.Length - currentIndex)
                throw new IndexOutOfRangeException();
            //--start-------------------
            byte[] picBytes = new byte[length + 14];
            // The buffer has 14 spare bytes for a bitmap file header. Eight bytes from 170 into
            // the data are probed for the literal "PENDATA"; GetString decodes the whole buffer,
            // zero past those eight bytes, and TrimEnd removes the trailing NULs.
            Array.Copy(bytes, currentIndex + 170, picBytes, 0, 8);
            string picType = Encoding.UTF8.GetString(picBytes).TrimEnd('\0');
            graph = new SchPicGraph();
            if (picType != "PENDATA")
            {
                // Without that literal, the data is treated as a bitmap lacking its 14-byte file
                // header, which is written in front of it.
                graph.PicType = "bmp";
                picBytes[0] = 0X42; //BM
                picBytes[1] = 0X4D; //BM
                // Bytes 2-5 hold the total file size, low byte first: length 1000 gives 1014 =
                // 0x3F6, stored as F6 03 00 00.
                picBytes[2] = (byte)((length + 14) % 256);
                picBytes[3] = (byte)((length + 14) / 256 % 256);
                picBytes[4] = (byte)((length + 14) / 256 / 256 % 256);
                picBytes[5] = (byte)((length + 14) / 256 / 256 / 256);
                picBytes[6] = 0X00;
                picBytes[7] = 0X00;
                picBytes[8] = 0X00;
                picBytes[9] = 0X00;
                // Bytes 10-13 hold the pixel-data offset 0x36 = 54, the offset for a 14-byte file
                // header followed by a 40-byte info header.
                picBytes[10] = 0X36;
                picBytes[11] = 0X00;
                picBytes[12] = 0X00;
                picBytes[13] = 0X00;
                // The raw data follows the header, so the buffer is exactly length + 14 bytes.
                Array.Copy(bytes, currentIndex, picBytes, 14, length);
                currentIndex += length;
            }
            else
            {
                // Five bytes 187 into the data are probed for a JPEG start (FF D8) or the PNG
                // signature, which may begin at 187, at 188, or at 186 when only "PNG" is seen at
                // 187.
                Array.Clear(picBytes, 0, picBytes.Length);
                Array.Copy(bytes, currentIndex + 187, picBytes, 0, 5);
                if (picBytes[0] == 0XFF && picBytes[1] == 0XD8)
                {
                    graph.PicType = "jpg";
                    Array.Clear(picBytes, 0, picBytes.Length);
                    // Copies from the image start to the end of the data; the buffer, sized length
                    // + 14, keeps zero bytes after the image.
                    Array.Copy(bytes, currentIndex + 187, picBytes, 0, length - 187);
                }
                else if (picBytes[1] == 0X89 && picBytes[2] == 0X50 && picBytes[3] == 0X4E && picBytes[4] == 0X47)
                {
                    graph.PicType = "png";
                    Array.Clear(picBytes, 0, picBytes.Length);
                    // The signature begins one byte later, so copying starts one byte later and
                    // takes one byte fewer.
                    Array.Copy(bytes, currentIndex + 187 + 1, picBytes, 0, length - 187 - 1);
                }
                else if (picBytes[0] == 0X89 && picBytes[1] == 0X50 && picBytes[2] == 0X4E && picBytes[3] == 0X47)
                {
                    graph.PicType = "png";
                    Array.Clear(picBytes, 0, picBytes.Length);
                    Array.Copy(bytes, currentIndex + 187, picBytes, 0, length - 187);
                }
                else if (picBytes[0] == 0X50 && picBytes[1] == 0X4E && picBytes[2] == 0X47)
                {
                    graph.PicType = "png";
                    Array.Clear(picBytes, 0, picBytes.Length);
                    // "PNG" at 187 puts the 0x89 byte at 186, so copying starts one byte earlier
                    // and takes one byte more.
                    Array.Copy(bytes, currentIndex + 187 - 1, picBytes, 0, length - 187 + 1);
                }
                // When no signature matches, PicType stays unset and picBytes holds only the five
                // probed bytes followed by zeros.
                currentIndex += length;
            }
            // The marker search begins after the image data and is bounded by the data length.
            currentIndex = FindStartEndByte(bytes, currentIndex, length);
            currentIndex += 4;
            length = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += length;
            currentIndex += 8;
            graph.PartType = nameof(SchPicGraph);
            graph.StartPoint = new float[2] { x, y };
            graph.EndPoint = new float[2] { x1, y1 };
            // Hex without separators, e.g. 42 4D becomes "424D", so the string is twice the buffer
            // length.
            graph.Pic = BitConverter.ToString(picBytes).Replace("-", string.Empty);
            // The graph joins the page only after all parsing has succeeded.
            project.Pages.Last().Parts.Add(graph);

            return currentIndex;
        }


        /// <summary>
        /// 查询超链接
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private static uint FindHelperGraph(byte[] bytes, uint currentIndex, SchProject project)
        {
            // Opens like the shape records: a 4-byte length, 4 skipped bytes, then a jump past the
            // end marker and a length-prefixed block.
            uint length = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            Console.WriteLine($"\t{"HelperGraph:"}{length}");
            currentIndex += 4;
            currentIndex = FindStartEndByte(bytes, currentIndex, length);
            currentIndex += 4;
            length = ReadLength(bytes, currentIndex, 4);
            currentIndex += 4;
            currentIndex += length;
            // Two 2-byte values are read unsigned and only logged.
            uint x1 = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"x1:"}{x1}");
            uint y1 = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"y1:"}{y1}");
            // A 2-byte item count. Each item skips 3 bytes and is parsed by FindHelperModel, whose
            // returned index becomes the new position, so the items are read strictly in sequence.
            var itemCount = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            Console.WriteLine($"\t{"type:"}{itemCount}");
            for (int i = 0; i < itemCount; i += 1)
            {
                currentIndex += 3;
                currentIndex = FindHelperModel(bytes, currentIndex, project);
            }
            // A 2-byte length prefixes the value string, decoded with Encoding.Default like the
            // other texts.
            length = ReadLength(bytes, currentIndex, 2);
            currentIndex += 2;
            string value = Encoding.Default.GetString(bytes, (int)currentIndex, (int)length);
            currentIndex += length;
            Console.WriteLine($"\t{"Helper value:"}{value}");
            // One byte after the string and then 8 more are skipped.
            currentIndex += 1;
            currentIndex += 8;
            return currentIndex;
        }
    }
}
