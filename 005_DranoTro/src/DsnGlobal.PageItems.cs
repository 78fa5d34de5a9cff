/*
 * Parses binary schematic records from a byte array into the SchProject model. Each reader takes
 * the current offset and returns the offset just past what it consumed. Most readers first check a
 * one-byte tag and return the offset unchanged when it does not match, so callers can try several
 * readers at one position. Many records share a header shape: a tag, a 4-byte length, four skipped
 * bytes, a jump to the FindStartEndByte position plus 4, then a second 4-byte length whose bytes
 * are skipped. Page-level readers append to the last page in sch.Pages, while the text frame,
 * line, rectangle and arc readers append to the last entry in sch.Libs, so a page or library must
 * already exist when they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DranoTro.Model;

namespace DranoTro
{
    public static partial class DsnGlobal
    {
        /// <summary>
        /// Reads a polyline record, reached from ReadGraph for tag 0x57, into an SchSvgGraph on the
        /// last page. Its path string is the h.bw prefix followed by one L segment per point.
        /// </summary>
        private static UInt32 ReadSvg(byte[] content, UInt32 Index, SchProject sch)
        {
            string svg = string.Empty;
            // status is fixed at 16 here, so the line style and width fields below are always
            // read.
            int status = 16;
            // length is the record size; it is later passed to FindStartEndByte to bound the
            // search after the points.
            uint length = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("svg length:" + length.ToString());
            // Four bytes after the length are skipped unread.
            Index = Index + 4;
            uint lineStyle = 0;
            uint lineWidth = 0;
            if (status >= 1)
            {
                lineStyle = ReadLength(content, Index, 4);
                Index += 4;
                Console.WriteLine("svg  Type: " + lineStyle.ToString());
                lineWidth = ReadLength(content, Index, 4);
                Index += 4;
                Console.WriteLine("svg  Width: " + lineWidth.ToString());
            }
            // The point count is two bytes, and each point is two 2-byte coordinates, so the point
            // list spans 4 × pointCount bytes; for example, 3 points take 12 bytes.
            uint pointCount = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("cntPoint:" + pointCount.ToString());
            SchSvgGraph graph = new SchSvgGraph();
            // The graph is added before its fields are set; the assignments below update the same
            // object already in the page's list.
            sch.Pages.Last().Parts.Add(graph);
            int i = 0;
            int ptX = 0, ptY = 0;
            for (i = 0; i < pointCount; i++)
            {
                ptX = (int)ReadLength(content, Index, 2);
                Index += 2;
                Console.WriteLine("PtX: " + ptX.ToString());
                ptY = (int)ReadLength(content, Index, 2);
                Index += 2;
                Console.WriteLine("PtY: " + ptY.ToString());

                // Each point appends an L segment with the Y value written before the X value, and
                // no separator between segments.
                svg += "L" + ptY.ToString() + " " + ptX.ToString();
            }

            graph.PartType = h.bw(1117976914);

            graph.LineStyle = lineStyle.ToString();
            graph.LineWidth = (int)lineWidth;
            graph.Rotation = 0;
            graph.Mirror = false;
            graph.Svg = h.bw(1117975088) + svg;

            // After the points, the trailer is skipped: the FindStartEndByte position plus 4, then
            // a 4-byte length, that many bytes, and 8 more.
            Index = FindStartEndByte(content, Index, length);
            Index += 4;

            length = ReadLength(content, Index, 4);
            Index += 4;
            Index += length;
            Index += 8;
            return Index;
        }

        /// <summary>
        /// Dispatches one graph record by its tag byte to the matching Find… reader, or to ReadSvg
        /// for tag 0x57.
        /// </summary>
        private static UInt32 ReadGraph(byte[] content, UInt32 Index, SchProject sch)
        {
            // Only 0x57 and tags 0x28 through 0x30 are accepted; any other tag returns Index
            // unchanged with nothing consumed.
            if (content[Index] != 0x57)
            {
                if (content[Index] > 0x30 || content[Index] < 0x28)
                {
                    return Index;
                }
            }

            byte tag = content[Index];
            // Two bytes are stepped over here: the tag itself and the byte after it.
            Index++;
            Index++;
            uint length = 0;
            switch (tag)
            {
                case 0x28:
                    Index = FindBoxGraph(content, Index, sch);
                    break;

                case 0x29:
                    Index = FindLineGraph(content, Index, sch);
                    break;

                case 0x2a:
                    Index = FindSvgGraph(content, Index, sch);
                    break;

                case 0x2b:
                    Index = FindEllipseGraph(content, Index, sch);
                    break;

                case 0x2c:
                    Index = FindPolygonGraph(content, Index, sch);
                    break;
                case 0x2d:
                    Index = FindPolygonGridGraph(content, Index, sch);
                    break;
                case 0x2e:
                    Index = FindTextFrameGraph(content, Index, sch);
                    break;
                case 0x2f:
                    Index = FindPicGraph(content, Index, sch);
                    break;
                case 0x30:
                    Index = FindHelperGraph(content, Index, sch);
                    break;
                case 0x57:
                    Index = ReadSvg(content, Index, sch);
                    break;

                default:
                    length = ReadLength(content, Index, 4);
                    Index += 4;
                    Index += length;
                    Index = FindStartEndByte(content, Index, length);
                    Index += 4;
                    Index += 8;
                    break;
            }

            return Index;
        }

        /// <summary>
        /// Reads a text column record tagged 0x02. It holds a header, a text string and a property
        /// name (both only logged), a 4-byte size, then a count of graph records, each passed to
        /// ReadGraph.
        /// </summary>
        private static UInt32 analysisTextColumn(byte[] content, UInt32 Index, SchProject sch)
        {
            var tag = content[Index];
            if (tag != 0x02)
            {
                return Index;
            }

            Index++;
            // The first length bounds the FindStartEndByte search. After that position plus 4, a
            // second 4-byte length gives the number of bytes to skip.
            uint length = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("content:" + length.ToString());

            Index = FindStartEndByte(content, Index, length);
            Index += 4;

            length = ReadLength(content, Index, 4);
            Index += 4;

            Index += length;

            length = ReadLength(content, Index, 2);
            Index += 2;
            string text = Encoding.Default.GetString(content, (int)Index, (int)length);
            Index += length;
            Console.WriteLine("text:" + text);

            // One byte after each string is skipped.
            Index++;

            length = ReadLength(content, Index, 2);
            Index += 2;
            string propName = Encoding.Default.GetString(content, (int)Index, (int)length);
            Index += length;
            Console.WriteLine("text:" + propName);

            Index++;

            uint sz = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("sz:" + sz.ToString());

            // Each graph advances Index. A graph with an unaccepted tag leaves Index where it is,
            // so the following iterations retry the same position.
            uint graphCount = ReadLength(content, Index, 2);
            Index += 2;
            int i = 0;
            for (i = 0; i < graphCount; i++)
            {
                Index = ReadGraph(content, Index, sch);
            }

            return Index;
        }

        /// <summary>
        /// Skips a record tagged 0x41: the tag, a 4-byte length, the length's bytes and 4 more. For
        /// example, length 20 advances Index by 1 + 4 + 20 + 4 = 29. Nothing is stored.
        /// </summary>
        private static UInt32 analysisSHLColumn(byte[] content, UInt32 Index, SchProject sch)
        {
            var tag = content[Index];
            if (tag != 0x41)
            {
                return Index;
            }

            Index++;
            uint length = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("content:" + length.ToString());
            Index = Index + length + 4;

            return Index;
        }

        /// <summary>
        /// Skips one display property through FindParameters. It passes null for the project, where
        /// ReadPart passes sch to the same method.
        /// </summary>
        private static UInt32 SkipDisplayProperty(byte[] content, UInt32 Index, SchProject sch)
        {
            return FindParameters(content, Index, null);
        }

        /// <summary>
        /// Same layout as analysisSHLColumn but for tag 0x40. ParseMorphism calls it at a point
        /// where this record may or may not be present.
        /// </summary>
        private static UInt32 analysisSEColumn(byte[] content, UInt32 Index, SchProject sch)
        {
            var tag = content[Index];
            if (tag != 0x40)
            {
                return Index;
            }

            Index++;
            uint length = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("content:" + length.ToString());
            Index = Index + length + 4;

            return Index;
        }

        /// <summary>
        /// Skips a record tagged 0x34: after the tag and its 4-byte length, length + 4 more bytes
        /// are passed over. For example, length 10 moves Index 1 + 4 + 14 = 19 bytes.
        /// </summary>
        private static UInt32 skipPropertyWithIndex(byte[] content, UInt32 Index)
        {
            byte tag = content[Index];
            if (tag != 0x34)
            {
                return Index;
            }

            Index++;
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            strLen += 4;
            Index += strLen;

            return Index;
        }

        /// <summary>
        /// Skips a record tagged 0x35: the tag, a 4-byte length, that many bytes, 4 more, then a
        /// 2-byte count of 4-byte entries.
        /// </summary>
        private static UInt32 skipPropertyValue(byte[] content, UInt32 Index)
        {
            byte tag = content[Index];
            if (tag != 0x35)
            {
                return Index;
            }

            Index++;
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += strLen;
            Index += 4;

            strLen = ReadLength(content, Index, 2);
            Index += 2;
            int i = 0;
            // The loop adds 4 per entry, so a count of 3 moves Index 12 bytes.
            for (i = 0; i < strLen; i++)
            {
                Index += 4;
            }

            return Index;
        }

        /// <summary>
        /// Reads a wire segment tagged 0x14 or 0x15 into an SchLineGraph on the last page, with an
        /// optional junction, attached texts and display properties. The two tags differ only in
        /// the line width set near the end.
        /// </summary>
        private static UInt32 ReadWire(byte[] content, UInt32 Index, SchProject sch)
        {
            byte tag = content[Index];
            if (tag != 0x14 && tag != 0x15)
            {
                return Index;
            }

            Index++;
            // Same header as other records: the first length bounds FindStartEndByte after 4
            // unread bytes, then a second 4-byte length gives bytes to skip.
            uint subLen = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("subLen:" + subLen.ToString());
            Index += 4;

            Index = FindStartEndByte(content, Index, subLen);
            Index += 4;

            subLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += subLen;

            byte junctionPos;

            // The net index is followed by 4 skipped bytes. The wire's net name is the h.bw prefix
            // followed by this number.
            uint netIndex = ReadLength(content, Index, 4);
            Index += 4;
            Index += 4;

            Console.WriteLine("netIndex:" + netIndex.ToString());

            uint unknow = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("unknow:" + unknow.ToString());

            uint x1 = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("x1:" + x1.ToString());

            uint y1 = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("y1:" + y1.ToString());

            uint x2 = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("x2:" + x2.ToString());

            uint y2 = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("y2:" + y2.ToString());

            SchLineGraph wire = new SchLineGraph();
            sch.Pages.Last().Parts.Add(wire);
            // The unsigned 4-byte coordinates are stored as floats in the point arrays.
            wire.StartPoint = new float[2] { x1, y1 };
            wire.EndPoint = new float[2] { x2, y2 };
            wire.PartType = h.bw(1117978535);

            wire.NetName = h.bw(1117975637) + netIndex.ToString();
            wire.Rotation = 0;
            wire.Mirror = false;
            wire.LineWidth = 0;
            // The junction byte follows the end point. 0 means no junction, 0x01 places one at the
            // start point, and any other non-zero value places it at the end point.
            junctionPos = content[Index++];
            Console.WriteLine("junctionPos:" + junctionPos.ToString());
            if (junctionPos != 0)
            {
                SchJunctionGraph junction = new SchJunctionGraph();
                junction.PartType = h.bw(1117978540);
                junction.Rotation = 0;
                junction.Mirror = false;

                switch (junctionPos)
                {
                    case 0x01: junction.StartPoint = new float[2] { x1, y1 }; break;
                    case 0x02:
                    default: junction.StartPoint = new float[2] { x2, y2 }; break;
                }
                sch.Pages.Last().Parts.Add(junction);
            }

            // FindText is called once per text entry, each call starting at the offset the
            // previous one returned.
            uint textCount = ReadLength(content, Index, 2);
            Index += 2;
            int j = 0;
            for (j = 0; j < textCount; j++)
            {
                Index = FindText(content, Index, sch);
            }

            uint displayPropCount = ReadLength(content, Index, 2);
            Index += 2;
            int k = 0;
            for (k = 0; k < displayPropCount; k++)
            {
                Index = SkipDisplayProperty(content, Index, sch);
            }

            // The pen style and color are read only to advance past them; they are logged, not
            // stored on the wire.
            uint penStyle = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("penStyle:" + penStyle.ToString());

            // Tag 0x15 gives width 3; tag 0x14 keeps the 0 set above.
            if (tag == 0x15)
            {
                wire.LineWidth = 3;
            }

            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());

            return Index;
        }

        /// <summary>
        /// Skips a property record tagged 0x10: a header, three 2-byte values and one 4-byte value
        /// that are only logged, 4 unread bytes, then a counted list of display properties.
        /// </summary>
        private static UInt32 ReadProperty(byte[] content, UInt32 Index, SchProject sch)
        {
            byte tag = content[Index];
            if (tag != 0x10)
            {
                return Index;
            }

            Index++;
            uint subLen = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("subLen:" + subLen.ToString());
            Index += 4;

            Index = FindStartEndByte(content, Index, subLen);
            Index += 4;

            subLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += subLen;

            uint propArg1 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine(h.bw(1117975945) + propArg1.ToString());

            uint propArg2 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine(h.bw(1117976062) + propArg2.ToString());

            uint propArg3 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine(h.bw(1117976032) + propArg3.ToString());

            uint propArg4 = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine(h.bw(1117976018) + propArg4.ToString());

            Index += 4;

            uint displayPropCount = ReadLength(content, Index, 2);
            Index += 2;
            int j = 0;
            for (j = 0; j < displayPropCount; j++)
            {
                Index = SkipDisplayProperty(content, Index, sch);
            }

            return Index;
        }

        /// <summary>
        /// Reads a record tagged 0x0C and only advances past it. Its name, font, position and id
        /// are logged, and nothing is added to sch.
        /// </summary>
        private static UInt32 ParseMorphism(byte[] content, UInt32 Index, SchProject sch)
        {
            byte tag = content[Index];
            if (tag != 0x0C)
            {
                return Index;
            }

            Index++;
            uint subLen = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("subLen:" + subLen.ToString());
            Index += 4;

            Index = FindStartEndByte(content, Index, subLen);
            Index += 4;

            subLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += subLen;
            // After the header's skipped bytes, 8 more are skipped before the name.
            Index += 8;

            uint strLen = ReadLength(content, Index, 2);
            Index += 2;
            string name = Encoding.Default.GetString(content, (int)Index, (int)strLen);
            Index += strLen;
            Console.WriteLine("text:" + name);

            Index++;

            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());

            uint fontsize = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontsize:" + fontsize.ToString());

            uint fontarg1 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg1:" + fontarg1.ToString());

            uint fontarg2 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg2:" + fontarg2.ToString());

            uint fontarg3 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg3:" + fontarg3.ToString());

            uint posX = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("posX:" + posX.ToString());

            uint posY = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("posY:" + posY.ToString());

            Index += 4;

            uint displayPropCount = ReadLength(content, Index, 2);
            Index += 2;
            int k;
            for (k = 0; k < displayPropCount; k++)
            {
                Index = SkipDisplayProperty(content, Index, sch);
            }

            Index++;

            // analysisSEColumn consumes a 0x40 record only if one is at this position; otherwise
            // Index is unchanged.
            Index = analysisSEColumn(content, Index, sch);

            strLen = ReadLength(content, Index, 2);
            Index += 2;
            string id = Encoding.Default.GetString(content, (int)Index, (int)strLen);
            Index += strLen;

            Index++;

            Console.WriteLine(h.bw(1117975906) + id);

            // 16 trailing bytes end the record.
            Index += 12;
            Index += 4;
            return Index;
        }

        /// <summary>
        /// Reads a placed part tagged 0x0D into an SchPartData on the last page. It then tries to
        /// match the part to a library entry, adding a unit suffix to its reference when one
        /// applies. Tag 0x0C is handed to ParseMorphism before the tag byte is consumed.
        /// </summary>
        private static UInt32 ReadPart(byte[] content, UInt32 Index, SchProject sch)
        {
            byte tag = content[Index];
            if (tag != 0x0D && tag != 0x0C)
            {
                return Index;
            }

            if (tag == 0x0C)
            {
                return ParseMorphism(content, Index, sch);
            }

            Index++;
            uint strLen;

            uint subLen = ReadLength(content, Index, 4);
            // The first length is kept for the end-marker search after the user properties.
            uint recordLength = subLen;
            Index += 4;
            Console.WriteLine("subLen:" + subLen.ToString());

            Index += 4;
            // 4 unread bytes and then a 28-byte block are skipped before the user property count.
            Index += 28;

            subLen = ReadLength(content, Index, 2);
            Index += 2;

            int j = 0;
            uint key, val;
            SchPartData part = new SchPartData();
            SchPageData page = sch.Pages.Last();
            part.PartType = h.bw(1117976802);
            for (j = 0; j < subLen; j++)
            {
                // Each user property is a pair of 4-byte keys into sch.PropertyDict, one for the
                // name and one for the value. A key missing from the dictionary leaves that string
                // null.
                key = ReadLength(content, Index, 4);
                Index += 4;
                val = ReadLength(content, Index, 4);
                Index += 4;
                string propName, propValue;
                sch.PropertyDict.TryGetValue(key, out propName);
                sch.PropertyDict.TryGetValue(val, out propValue);
                part.UserPropertys.Add(propName, propValue);
            }

            // The end marker is looked for within the record's length.
            Index = FindStartEndByte(content, Index, recordLength);
            Index += 4;

            subLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += subLen;
            uint partIdIndex = ReadLength(content, Index, 4);
            Index += 4;
            // The ID is written straight into part.Propertys through the out argument, so a
            // missing key sets it to null.
            sch.PropertyDict.TryGetValue(partIdIndex, out part.Propertys.ID);

            uint partSourceIndex = ReadLength(content, Index, 4);
            Index += 4;
            string partSource = string.Empty;
            sch.PropertyDict.TryGetValue(partSourceIndex, out partSource);
            strLen = ReadLength(content, Index, 2);
            Index += 2;
            string name = Encoding.Default.GetString(content, (int)Index, (int)strLen);
            Index += strLen;
            Console.WriteLine("text:" + name);

            Index++;

            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());

            uint fontsize = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontsize:" + fontsize.ToString());

            uint fontarg1 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg1:" + fontarg1.ToString());

            uint fontarg2 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg2:" + fontarg2.ToString());

            uint fontarg3 = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("fontarg3:" + fontarg3.ToString());

            uint posX = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("posX:" + posX.ToString());

            uint posY = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("posY:" + posY.ToString());

            // visible and dirSymbol are single bytes, followed by 2 unread bytes.
            uint visible = content[Index++];
            Console.WriteLine("visible:" + visible.ToString());

            uint dirSymbol = content[Index++];
            Console.WriteLine("dirSymbol:" + dirSymbol.ToString());

            Index += 0x02;

            part.StartPoint = new float[2] { posX, posY };
            // The low two bits give quarter turns and bit 0x04 mirrors. For example, dirSymbol
            // 0x06 gives Rotation 2 × 90 = 180 and Mirror true.
            part.Rotation = (int)(dirSymbol & 0x03) * 90;
            part.Mirror = (dirSymbol & 0x04) != 0;
            // The literal suffix is removed from the name before it is used as Package and
            // LibReference and in the library lookups below.
            name = name.Replace("_THP_PWR_SOH_SCHA", string.Empty);

            part.Propertys.Package = name;
            // The symbol the part is placed from, named as the library records name it (PartLibId).
            part.Propertys.LibReference = name;
            part.Propertys.PartIndex = 0;
            part.Propertys.PartSource = partSource;

            // The part is added to the page here, so it stays there even when the library matching
            // below returns early.
            page.Parts.Add(part);

            subLen = ReadLength(content, Index, 2);
            Index += 2;
            int k;
            for (k = 0; k < subLen; k++)
            {
                Index = FindParameters(content, Index, sch);
            }

            // DispValue is true only when more than one parameter record followed; zero or one
            // leaves it false.
            if (subLen > 1)
            {
                part.Propertys.DispValue = true;
            }
            else
            {
                part.Propertys.DispValue = false;
            }

            Index++;

            strLen = ReadLength(content, Index, 2);
            Index += 2;
            string id = Encoding.Default.GetString(content, (int)Index, (int)strLen);
            Index += strLen;

            Index++;

            Console.WriteLine("id:" + id);
            part.Propertys.Reference = id;
            part.Propertys.Part_Reference = id;

            // A further dictionary key gives the part value. It is stored only after the property
            // records are read.
            partIdIndex = ReadLength(content, Index, 4);
            Index += 4;
            string partValue = string.Empty;
            sch.PropertyDict.TryGetValue(partIdIndex, out partValue);

            Index += 10;

            subLen = ReadLength(content, Index, 2);
            Index += 2;

            for (j = 0; j < subLen; j++)
            {
                Index = ReadProperty(content, Index, sch);
            }

            strLen = ReadLength(content, Index, 2);
            Index += 2;
            // This string is read only to advance past it.
            string unnamed = Encoding.Default.GetString(content, (int)Index, (int)strLen);
            Index += strLen;
            Index++;
            Console.WriteLine("partId:" + partValue);
            part.Propertys.Value = partValue;

            // The unit index is one byte; the byte after it is skipped.
            int partIndex = content[Index++];
            part.Propertys.PartIndex = partIndex;
            Index++;

            // When several library entries share the part's source name, a suffix is added only if
            // they do not all have the first entry's PartIndex. For example, entries with
            // PartIndex 0, 0, 1 leave two after the second filter, not three, so the suffix is
            // added.
            List<SchPartLibData> libs = sch.Libs.Where(x => x.Name.Equals(partSource)).ToList();
            if (libs != null && libs.Count > 1)
            {
                int libCount = libs.Count;
                int libPartIndex = libs[0].PartIndex;
                libs = sch.Libs.Where(x => x.Name.Equals(partSource) && x.PartIndex.Equals(libPartIndex)).ToList();
                if (libs.Count == libCount)
                {
                    return Index;
                }

                // Convert.ToChar needs a one-character string from h.bw. The unit letter is that
                // character moved forward by partIndex, so partIndex 2 gives the character two
                // code points after it.
                char letter = Convert.ToChar(Convert.ToChar(h.bw(1117975096)) + partIndex);
                string suffix = letter.ToString();
                part.Propertys.Part_Reference += suffix;
                return Index;
            }

            // With at most one entry by source name, the part's own name is looked up, and a
            // direct match changes nothing. Otherwise the name is retried with a trailing unit
            // letter removed, then with the h.bw text plus partIndex + 1 removed. The first hit
            // sets Package to the shortened name and adds that suffix to Part_Reference.
            SchPartLibData lib = sch.Libs.Find(x => x.Name.Equals(name));
            if (lib == null)
            {
                string pkg = name;

                char letter = Convert.ToChar(Convert.ToChar(h.bw(1117975096)) + partIndex);
                string suffix = letter.ToString();
                pkg = pkg.EndsWith(suffix, StringComparison.Ordinal) ? pkg.Remove(pkg.Length - suffix.Length, suffix.Length) : pkg;
                lib = sch.Libs.Find(x => x.Name.Equals(pkg));
                if (lib != null)
                {
                    part.Propertys.Package = pkg;
                    part.Propertys.Part_Reference += suffix;
                    return Index;
                }

                pkg = name;
                suffix = h.bw(1117975308) + (partIndex + 1).ToString();
                pkg = pkg.EndsWith(suffix, StringComparison.Ordinal) ? pkg.Remove(pkg.Length - suffix.Length, suffix.Length) : pkg;
                lib = sch.Libs.Find(x => x.Name.Equals(pkg));
                if (lib != null)
                {
                    part.Propertys.Package = pkg;
                    part.Propertys.Part_Reference += suffix;
                    return Index;
                }
            }

            return Index;
        }

        /// <summary>
        /// Reads a text frame from a library record and adds an SchTextGraph with its text to the
        /// last entry in sch.Libs. sch.Libs must not be empty, since Last() throws on an empty
        /// sequence.
        /// </summary>
        private static UInt32 ReadTextFrameInfo(byte[] content, UInt32 Index, SchProject sch)
        {
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("strLen:" + strLen.ToString());

            // endIndex marks the record's end: the offset after the length field plus strLen plus
            // 4. For example, a length at offset 100 with strLen 40 gives endIndex 148.
            uint endIndex = Index + strLen + 4;
            // The 4 bytes after the length are skipped before the position fields.
            Index += 4;

            int posX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posX:" + posX.ToString());
            int posY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posY:" + posY.ToString());

            int sizeX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("sizeX:" + sizeX.ToString());
            int sizeY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("sizeY:" + sizeY.ToString());

            int startX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("startX:" + startX.ToString());
            int startY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("startY:" + startY.ToString());

            uint unknow = ReadLength(content, Index, 2);
            Index += 2;
            Console.WriteLine("unknow:" + unknow.ToString());

            // unknow
            Index += 2;

            uint textLen = ReadLength(content, Index, 2);
            Index += 2;

            string modelName = Encoding.Default.GetString(content, (int)Index, (int)textLen);
            Index += textLen;
            Console.WriteLine("text:" + modelName);

            Index++;

            Index = FindStartEndByte(content, Index, strLen);
            Index += 4;

            uint len = ReadLength(content, Index, 4);
            Index += 4;

            Index += len;

            // If the skipped trailer runs past endIndex, Index is pulled back to it, so the next
            // record starts at the declared boundary.
            if (Index > endIndex)
            {
                Index = endIndex;
            }

            SchPartLibData lib = sch.Libs.Last();
            SchTextGraph text = new SchTextGraph();
            text.PartType = h.bw(1117977427);
            text.Text = modelName;
            // The start point uses the start fields and the end point uses the size fields; posX
            // and posY are read but not stored.
            text.StartPoint = new float[2] { startX, startY };
            text.EndPoint = new float[2] { sizeX, sizeY };
            text.Rotation = 0;
            text.Mirror = false;
            lib.Datas.Add(text);
            return Index;
        }

        /// <summary>
        /// Reads a line from a library record into an SchLineGraph on the last library, storing the
        /// color as LineStyle and the aliasing value as LineWidth. Its bounds handling matches
        /// ReadTextFrameInfo.
        /// </summary>
        private static UInt32 ReadLineInfo(byte[] content, UInt32 Index, SchProject sch)
        {
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            uint endIndex = Index + strLen + 4;
            Console.WriteLine("strLen:" + strLen.ToString());
            Index += 4;
            int posX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posX:" + posX.ToString());
            int posY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posY:" + posY.ToString());
            int endX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endX:" + endX.ToString());
            int endY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endY:" + endY.ToString());
            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());
            uint aliasing = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("aliasing:" + aliasing.ToString());
            Index = FindStartEndByte(content, Index, strLen);
            Index += 4;

            strLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += strLen;
            if (Index > endIndex)
            {
                Index = endIndex;
            }

            SchPartLibData lib = sch.Libs.Last();
            SchLineGraph line = new SchLineGraph();
            lib.Datas.Add(line);
            line.PartType = h.bw(1117974850);
            line.StartPoint = new float[2] { posX, posY };
            line.EndPoint = new float[2] { endX, endY };
            line.LineStyle = color.ToString();
            line.LineWidth = (int)aliasing;
            line.Rotation = 0;
            line.Mirror = false;
            return Index;
        }

        /// <summary>
        /// Reads a rectangle into an SchBoxGraph on the last library. The pattern value goes to
        /// FillStyle and the fill color to HatchStyle, with the same endIndex clamping as the other
        /// library readers.
        /// </summary>
        private static UInt32 ReadRectInfo(byte[] content, UInt32 Index, SchProject sch)
        {
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            uint endIndex = Index + strLen + 4;
            Console.WriteLine("strLen:" + strLen.ToString());
            Index += 4;
            int posX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posX:" + posX.ToString());
            int posY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posY:" + posY.ToString());
            int endX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endX:" + endX.ToString());
            int endY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endY:" + endY.ToString());
            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());
            uint aliasing = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("aliasing:" + aliasing.ToString());
            uint patten = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("patten:" + patten.ToString());
            uint fillcolor = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("fillcolor:" + fillcolor.ToString());
            Index = FindStartEndByte(content, Index, strLen);
            Index += 4;

            strLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += strLen;
            if (Index > endIndex)
            {
                Index = endIndex;
            }

            SchBoxGraph box = new SchBoxGraph();
            box.PartType = h.bw(1117977097);
            box.StartPoint = new float[2] { posX, posY };
            box.EndPoint = new float[2] { endX, endY };
            box.LineStyle = color.ToString();
            box.LineWidth = (int)aliasing;
            box.FillStyle = patten.ToString();
            box.HatchStyle = fillcolor.ToString();
            box.Rotation = 0;
            box.Mirror = false;
            SchPartLibData lib = sch.Libs.Last();
            lib.Datas.Add(box);
            return Index;
        }

        /// <summary>
        /// Reads an arc given by a bounding box plus start and end points. It stores the arc on the
        /// last library as an SchSvgGraph whose path holds the start point, radii, sweep flag and
        /// end point.
        /// </summary>
        private static UInt32 ReadArcInfo(byte[] content, UInt32 Index, SchProject sch)
        {
            uint strLen = ReadLength(content, Index, 4);
            Index += 4;
            uint endIndex = Index + strLen + 4;
            Console.WriteLine("strLen:" + strLen.ToString());
            Index += 4;
            int posX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posX:" + posX.ToString());
            int posY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("posY:" + posY.ToString());
            int extX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("extX:" + extX.ToString());
            int extY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("extY:" + extY.ToString());
            int startX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("startX:" + startX.ToString());
            int startY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("startY:" + startY.ToString());
            int endX = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endX:" + endX.ToString());
            int endY = (int)ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("endY:" + endY.ToString());
            uint color = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("color:" + color.ToString());
            uint aliasing = ReadLength(content, Index, 4);
            Index += 4;
            Console.WriteLine("aliasing:" + aliasing.ToString());
            Index = FindStartEndByte(content, Index, strLen);
            Index += 4;

            strLen = ReadLength(content, Index, 4);
            Index += 4;
            Index += strLen;
            if (Index > endIndex)
            {
                Index = endIndex;
            }

            // Center and radii come from the bounding box with integer division. For example, pos
            // (0,0) and ext (100,50) give center (50,25), radX 50 and radY 25.
            int centerX = (posX + extX) / 2;
            int centerY = (posY + extY) / 2;
            int radX = (posX > extX) ? (posX - extX) / 2 : (extX - posX) / 2;
            int radY = (posY > extY) ? (posY - extY) / 2 : (extY - posY) / 2;
            uint sweep = 0;
            // The sweep flag is 1 only when the difference of the two angles from the center
            // exceeds 180 degrees in magnitude. With the box above, start (100,25) lies at 0
            // degrees and end (50,0) at -90 degrees, so the difference is -90 and sweep stays 0.
            var angle = Math.Atan2(endY - centerY, endX - centerX) - Math.Atan2(startY - centerY, startX - centerX);
            // The (float) cast narrows the degree value before it is stored back in the double.
            angle = (float)(angle * 180 / Math.PI);
            if (Math.Abs(angle) > 180)
            {
                sweep = 1;
            }

            SchPartLibData lib = sch.Libs.Last();
            SchSvgGraph arc = new SchSvgGraph();
            arc.PartType = h.bw(1117976914);
            arc.StartPoint = new float[2] { posX, posY };
            arc.EndPoint = new float[2] { extX, extY };
            arc.LineStyle = color.ToString();
            arc.LineWidth = (int)aliasing;
            arc.Rotation = 0;
            arc.Mirror = false;
            // The path places h.bw pieces between the numbers: start X and Y, then radii X and Y,
            // the sweep flag, and end X and Y.
            arc.Svg = h.bw(1117975088) + startX.ToString() + h.bw(1117977230)
                + startY.ToString() + h.bw(1117975096) + radX.ToString() + h.bw(1117977230) + radY.ToString()
                + h.bw(1117977487) + sweep.ToString() + h.bw(1117977487)
                + endX.ToString() + h.bw(1117977230) + endY.ToString();
            lib.Datas.Add(arc);
            return Index;
        }
    }
}
