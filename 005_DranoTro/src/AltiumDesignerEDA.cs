/*
 * Reads a schematic stored as an OLE compound file into an SchProject. It also parses a text file
 * of bracketed sections into nested dictionaries. StreamMyProp adds a page, copies one stream out
 * of the compound file and hands it to Filedata. Filedata splits the stream into length-prefixed
 * text blocks; GetDictionary turns each block into an upper-cased key/value map, and ParseFiledata
 * turns that map into page items or library symbol graphics by record number. Records depend on
 * each other through static state: a record 1 opens a part so that later drawing records land in
 * its symbol until a record 44 closes it, and a record 15 leaves a box that later record 16
 * entries attach to. That state is static and is reset only by those records, so leftover values,
 * such as the last sheet box, carry into the next file parsed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using OpenMcdf;
using System.Linq;
using System.Text.RegularExpressions;
using DranoTro.Model;

namespace DranoTro
{
    /// <summary>
    /// All state and methods are static, so the whole process shares one set of parsing state.
    /// </summary>
    static public class  AltiumDesignerEDA
    {
        /// <summary>
        /// Page-coordinate corners of the last box read by a record 15; each following record 16
        /// places its entry on an edge of this box. They stay null until a record 15 is read, so a
        /// record 16 that comes before any record 15 throws.
        /// </summary>
        static float[] SheetSymbolStartPoint;
        static float[] SheetSymbolEndPoint;
        /// <summary>
        /// Coordinates read through ReadLocation, ReadCorner, the numbered point lists and the
        /// sheet-entry placement are multiplied by this factor; with a value of 1 the file's units
        /// pass through unchanged. Radii and pin lengths are not multiplied by it.
        /// </summary>
        static int MilsToMms = 1;

        /// <summary>
        /// A field whose key starts with this prefix, matched without regard to case, has the
        /// prefix stripped and its value re-decoded as UTF-8; GetDictionary decides how it competes
        /// with the plain key of the same name.
        /// </summary>
        static string Utf8KeyPrefix = "MyComment_";

        /// <summary>
        /// Set to 1 by record 1 and back to 0 by record 44. While it is 1, drawing records are
        /// moved into the frame of the last placed part and added to the last library symbol
        /// instead of the page.
        /// </summary>
        static int PartOpen = 0;
        /// <summary>
        /// Set to 1 when record 1 finds its symbol already in the library. IsHiddenRecord then
        /// skips that part's drawing records, so the same graphics are not added a second time.
        /// Record 44 clears it.
        /// </summary>
        static int PartSymbolExists = 0;

        /// <summary>
        /// Turns a decoded string back into its code page 1252 bytes so that GetDictionary can read
        /// them again as UTF-8. On .NET Core and later, code page 1252 is only available once
        /// CodePagesEncodingProvider is registered; otherwise GetEncoding throws when the class
        /// initializes.
        /// </summary>
        static Encoding Cp1252Encoding = Encoding.GetEncoding(1252);

        /// <summary>
        /// Number of parts in the package, taken from the last record 1 and reset to 1 when that
        /// record gives no count. Record 34 reads it to decide whether the reference gets a letter
        /// suffix.
        /// </summary>
        static int PartCount = 1;

        /// <summary>
        /// Record 31 names a standard sheet by its style number (0, A4, when absent); this gives
        /// its width and height in file units: A4, A3, A2, A1, A0, A, B, C, D, E, Letter, Legal,
        /// Tabloid, then OrCAD A to E.
        /// </summary>
        static string Key_SheetStyle = "SHEETSTYLE";
        /// <summary>
        /// The row index is the style number; column 0 holds the width and column 1 the height.
        /// There are 18 rows, so styles 0 to 17 are valid, and any other style makes record 31
        /// throw IndexOutOfRangeException.
        /// </summary>
        static float[,] SheetSizes = { { 1150, 760 }, { 1550, 1110 }, { 2230, 1570 }, { 3150, 2230 }, { 4460, 3150 }, { 950, 750 }, { 1500, 950 }, { 2000, 1500 }, { 3200, 2000 }, { 4200, 3200 },
            { 1100, 850 }, { 1400, 850 }, { 1700, 1100 }, { 990, 790 }, { 1540, 990 }, { 2060, 1560 }, { 3260, 2060 }, { 4280, 3280 } };

        /// <summary>
        /// Package name of the cross-sheet connector symbol, followed by its style number.
        /// </summary>
        static string Pkg_OffSheetStyle = "OFFSHEETSTYLE";

        /// <summary>
        /// Returns the leading run of letters, or the leading run of digits, taken from the ASCII
        /// letters and digits of the text. The scan stops at the first change between letter and
        /// digit. Other characters are dropped before the scan, so "IC_3" gives "IC", "R12" gives
        /// "R" and "12V" gives "12". An empty string gives an empty prefix.
        /// </summary>
        static string GetPrefix(string text)
        {
            MatchCollection matches = Regex.Matches(text, @"[A-Za-z0-9]");
            char previous = '\0';
            string prefix = string.Empty;

            foreach (object match in matches)
            {
                char current = ((Match)match).Value[0];
                // The two breaks end the prefix at a boundary between digit and letter in either
                // direction. previous starts as '\0', which is neither a digit nor a letter, so
                // the first matched character is always kept.
                if (char.IsDigit(previous) && char.IsLetter(current))
                {
                    break;
                }
                else if (char.IsLetter(previous) && char.IsDigit(current))
                {
                    break;
                }
                else
                {
                    prefix += current.ToString();
                    previous = current;
                }
            }
            return prefix;
        }

        /// <summary>
        /// Reads a text file made of [Section] header lines and key=value lines into a map from
        /// section name to key map. Lines before the first header are ignored, and so are lines
        /// that do not split into two pieces around an '='. Keys and values are trimmed, and a key
        /// repeated within a section keeps its last value.
        /// </summary>
        static public Dictionary<string, Dictionary<string, string>>  ParamPrjPcbFile(string path)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>();
            string currentSection = null;

            // File.ReadLines streams the file one line at a time using Encoding.Default; lines are
            // not trimmed before the header test.
            foreach (var line in File.ReadLines(path, Encoding.Default))
            {
                // A header needs brackets at both ends with no surrounding spaces, so a line with
                // spaces before the bracket is not a header and, having no '=', is dropped. A
                // header repeated later replaces its section's earlier dictionary and discards the
                // keys read before it.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2);
                    sections[currentSection] = new Dictionary<string, string>();
                }
                else if (!string.IsNullOrWhiteSpace(line) && currentSection != null)
                {
                    // Splitting into at most two pieces keeps any later '=' inside the value, so
                    // "Path=a=b" gives key Path and value a=b. Empty pieces are removed, so "Key="
                    // yields a single piece and the line is dropped.
                    var pair = line.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (pair.Length == 2)
                    {
                        var key = pair[0].Trim();
                        var value = pair[1].Trim();
                        sections[currentSection][key] = value;
                    }
                }
            }
            return sections;
        }

        static SchProject ParseFiledata(SchProject proj, Byte[] outStreamBytes)
        {
            return proj;
        }

        /// <summary>
        /// Splits the text of one record into a field map. Fields are separated by '|'. Empty
        /// pieces and pieces of a single character are skipped, and keys are stored upper-cased.
        /// Values are upper-cased as well, so callers see every name, label and flag in upper case.
        /// </summary>
        static Dictionary<string, string> GetDictionary(string recordText)
        {
            var fields = new Dictionary<string, string>();

            // Holds the stripped names of keys already decoded from a prefixed field. A later
            // field whose raw key matches one of these names exactly is skipped outright.
            HashSet<string> decodedKeys = new HashSet<string>();

            string[] parts;
            char[] separator = new char[] { '=' };
            string key,value;

            foreach (string field in recordText.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (field.Length > 1)
                {
                    // The text is split on every '=' and the last piece is taken as the value, so
                    // a value that itself contains '=' keeps only the text after its final '='.
                    // For example, "TEXT=A=B" stores B under TEXT. A piece with no '=' at all is
                    // dropped.
                    parts = field.Split(separator);
                    if (parts.Length >= 2)
                    {
                        key = parts[0];
                        // Carriage returns and line feeds at the end of the value are trimmed
                        // before upper-casing; other whitespace is kept.
                        value = parts.Last().TrimEnd(new char[] { '\r', '\n' }).ToUpperInvariant();

                        // The check uses the key as written, before any prefix is stripped. After
                        // "MyComment_TEXT=x" has been decoded, a following "TEXT=y" is skipped
                        // here. A "TEXT=y" that comes first is kept instead, because the first
                        // value stored for an upper-cased key wins below.
                        if (decodedKeys.Contains(key) == false)
                        {
                            if (key.StartsWith(Utf8KeyPrefix, StringComparison.InvariantCultureIgnoreCase))
                            {
                                key = key.Substring(Utf8KeyPrefix.Length);
                                // The value's 1252 bytes are reinterpreted as UTF-8, and the
                                // decoded text is upper-cased.
                                value = Encoding.UTF8.GetString(Cp1252Encoding.GetBytes(parts.Last().TrimEnd(new char[] { '\r', '\n' }))).ToUpperInvariant();
                                decodedKeys.Add(key);
                            }

                            // Keys are compared after upper-casing, and a repeated key keeps its
                            // first value; later repeats are ignored.
                            if (fields.ContainsKey(key.ToUpperInvariant()) == false)
                            {
                                fields.Add(key.ToUpperInvariant(), value);
                            }
                        }
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// Packs the low three bytes of the number into the color text, lowest byte first. For
        /// example, 255 (0x0000FF) gives the bytes 255, 0, 0 in that order, each formatted with
        /// Fmt_ColorByte after Str_ColorPrefix. Bits above the third byte are never used.
        /// </summary>
        static string ToColorString(int color)
        {
            return DsnGlobal.Str_ColorPrefix + string.Format(DsnGlobal.Fmt_ColorByte, color % 256) + string.Format(DsnGlobal.Fmt_ColorByte, (color >> 8) % 256) + string.Format(DsnGlobal.Fmt_ColorByte, (color >> 16) % 256);
        }

        /// <summary>
        /// Swaps 90 and 270 and returns any other value unchanged, so 0, 180 and 360 pass through.
        /// Every orientation read from a record as a count of quarter turns times 90 passes through
        /// here, which reverses the direction of the turn.
        /// </summary>
        static int FlipRotation(int rotation)
        {
            if (rotation == 90)
            {
                return 270;
            }
            if (rotation == 270)
            {
                return 90;
            }
            return rotation;
        }

        /// <summary>
        /// A record is skipped either while a repeated part is being read (see
        /// PartSymbolExists) or when it belongs to a non-zero display mode. A mode value that
        /// is not numeric throws.
        /// </summary>
        static bool IsHiddenRecord(Dictionary<string, string> data)
        {
            string value;
            // PartSymbolExists is tested first, so records of a repeated part are skipped whatever
            // their mode, and the mode text is parsed only when the key is present.
            return PartSymbolExists != 0 || (data.TryGetValue(DsnGlobal.Key_OwnerPartDisplayMode, out value) && Convert.ToInt32(value) != 0);
        }

        /// <summary>
        /// Tells whether a drawing record belongs to a different part than the symbol being built.
        /// The record's owner id, 0 when absent, is compared with the PartIndex of the last library
        /// entry. Every caller checks IsHiddenRecord first; that covers the case where record 1
        /// reused an existing symbol and the last library entry belongs to some other part.
        /// </summary>
        static bool IsOtherPart(SchProject proj, Dictionary<string, string> data)
        {
            int ownerPartId = 0;
            string value;
            if (data.TryGetValue(DsnGlobal.Key_OwnerPartId, out value))
            {
                ownerPartId = Convert.ToInt32(value);
            }
            return proj.Libs.Last().PartIndex != ownerPartId;
        }

        static float[] ReadLocation(Dictionary<string, string> data)
        {
            return new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_LocationX]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_LocationY]) * MilsToMms };
        }

        /// <summary>
        /// Reads the record's opposite corner the same way ReadLocation reads its location.
        /// </summary>
        static float[] ReadCorner(Dictionary<string, string> data)
        {
            return new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_CornerX]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_CornerY]) * MilsToMms };
        }

        /// <summary>
        /// Moves a page point into a frame whose origin is the owner's placement point. For
        /// example, (120, 80) with the owner at (100, 50) gives (20, 30). A new array is returned
        /// and the input is not changed.
        /// </summary>
        static float[] RelativeTo(float[] point, PartData owner)
        {
            return new float[] { point[0] - owner.StartPoint[0], point[1] - owner.StartPoint[1] };
        }

        /// <summary>
        /// Maps a point already made relative by RelativeTo into the part's own frame. X is negated
        /// first when the owner is mirrored, and then the point is turned by the owner's rotation.
        /// For example, (10, 0) with rotation 90 becomes (0, 10); with mirroring as well it becomes
        /// (0, -10). Any rotation other than 90, 180 or 270, including 0 and 360, leaves the point
        /// unchanged.
        /// </summary>
        static float[] ToPartCoordinates(float[] point, PartData owner)
        {
            float pointX = point[0];
            float pointY = point[1];
            if (owner.Mirror)
            {
                pointX = -pointX;
            }
            switch (owner.Rotation)
            {
                case 90:
                    return new float[] { -pointY, pointX };
                case 180:
                    return new float[] { -pointX, -pointY };
                case 270:
                    return new float[] { pointY, -pointX };
                default:
                    return new float[] { pointX, pointY };
            }
        }

        /// <summary>
        /// Builds an SVG path graphic of width 1; record 17 uses it with preset paths for power and
        /// off-sheet symbols.
        /// </summary>
        static SchSvgGraph NewSvg(string svg, string color)
        {
            SchSvgGraph graph = new SchSvgGraph();
            graph.PartType = DsnGlobal.Type_Svg;
            graph.LineWidth = 1;
            graph.Color = color;
            graph.Svg = svg;
            return graph;
        }

        /// <summary>
        /// Builds a line of width 1; record 17 draws its power symbols from these with fixed
        /// coordinates.
        /// </summary>
        static SchLineGraph NewLine(float startX, float startY, float endX, float endY, string color)
        {
            SchLineGraph line = new SchLineGraph();
            line.PartType = DsnGlobal.Type_Line;
            line.StartPoint = new float[] { startX, startY };
            line.EndPoint = new float[] { endX, endY };
            line.LineWidth = 1;
            line.Color = color;
            return line;
        }

        /// <summary>
        /// Builds an unrotated ellipse of width 1 from two opposite corners of its bounding box.
        /// </summary>
        static SchEllipseGraph NewEllipse(float startX, float startY, float endX, float endY, string color)
        {
            SchEllipseGraph ellipse = new SchEllipseGraph();
            ellipse.PartType = DsnGlobal.Type_Ellipse;
            ellipse.StartPoint = new float[] { startX, startY };
            ellipse.EndPoint = new float[] { endX, endY };
            ellipse.LineWidth = 1;
            ellipse.Rotation = 0;
            ellipse.Color = color;
            return ellipse;
        }

        /// <summary>
        /// Builds the port outline as text by placing each coordinate between DsnGlobal path
        /// pieces. It uses half the height above and below the centre line and the full width along
        /// it. Integer division truncates, so a height of 11 gives 5 and -5. lastEdge is the piece
        /// before the final half-height, which lets record 18 give the fill a different end than
        /// the outline.
        /// </summary>
        static string PortBoxSvg(int height, int width, string lastEdge)
        {
            return DsnGlobal.Svg_PortStart + (height / 2).ToString() + DsnGlobal.Svg_PortLineTo + width.ToString() + DsnGlobal.Svg_Space + (height / 2).ToString()
                + DsnGlobal.Svg_PortLineTo + width.ToString() + DsnGlobal.Svg_Space + (-height / 2).ToString() + DsnGlobal.Svg_PortEdge + (-height / 2).ToString()
                + lastEdge + (height / 2).ToString() + DsnGlobal.Svg_Close;
        }

        /// <summary>
        /// Builds the arrow-ended port shape. The straight edges stop at the width minus 5 and the
        /// tip lies at the full width, so a width of 30 puts the shoulders at 25.
        /// </summary>
        static string PortArrowSvg(int height, int width)
        {
            return DsnGlobal.Svg_PortArrowStart + (height / 2).ToString() + DsnGlobal.Svg_PortLineTo + (width - 5).ToString() + DsnGlobal.Svg_Space + (height / 2).ToString()
                + DsnGlobal.Svg_PortLineTo + width.ToString() + DsnGlobal.Svg_PortArrowA + (width - 5).ToString() + DsnGlobal.Svg_Space + (-height / 2).ToString()
                + DsnGlobal.Svg_PortArrowB + (-height / 2).ToString() + DsnGlobal.Svg_PortArrowC + (height / 2).ToString() + DsnGlobal.Svg_Close;
        }

        /// <summary>
        /// Turns the field map of one record into project data according to its record number, and
        /// returns the same project. Page items go into the last page. While PartOpen is set,
        /// symbol graphics are moved into part coordinates and go into the last library entry.
        /// Records are handled strictly in stream order and rely on the static state left by
        /// earlier records. Numbers missing from the switch, and those that reach its break, print
        /// an unknown-record message; every other handled number returns without one.
        /// </summary>
        static SchProject ParseFiledata(SchProject proj, Dictionary<string, string> data, Byte[] outStreamBytes, uint offset)//FieldData Streams
        {
            string recordType = string.Empty;
            string value = string.Empty;
            int color;

            // A missing record key leaves recordType null, and Convert.ToInt32 of a null string
            // gives 0; no case handles 0, so the unknown-record message is printed. Text that is
            // not a number throws FormatException.
            data.TryGetValue(DsnGlobal.Key_Record, out recordType);
            int record = Convert.ToInt32(recordType);

            switch (record)
            {
                // Places a part on the page and makes sure its symbol exists. The placement is
                // always added. A library symbol is added only when no entry has the same source,
                // package and part index, so different part indexes of one package get separate
                // symbols.
                case 1:
                {
                    SchPartData part = new SchPartData();
                    part.PartType = DsnGlobal.Type_Part;
                    part.Propertys.Package = data[DsnGlobal.Key_LibReference];
                    // Resetting PartCount here keeps a part without a count from inheriting the
                    // value of the previous part.
                    PartCount = 1;
                    if (data.TryGetValue(DsnGlobal.Key_PartCount, out value))
                    {
                        PartCount = Convert.ToInt32(value);
                    }
                    // This placement point becomes the origin that RelativeTo subtracts from every
                    // graphic of this part's symbol.
                    part.StartPoint = ReadLocation(data);
                    part.Propertys.PartIndex = Convert.ToInt32(data[DsnGlobal.Key_CurrentPartId]);
                    part.Propertys.PartSource = data[DsnGlobal.Key_SourceLibraryName];
                    // When the source library name is empty or equals Str_NoSourceLibrary, the
                    // library path is used instead, provided it is present and not empty. The
                    // resulting source text is part of the symbol's lookup key below.
                    if (part.Propertys.PartSource.Length == 0 || part.Propertys.PartSource == DsnGlobal.Str_NoSourceLibrary)
                    {
                        if (data.TryGetValue(DsnGlobal.Key_LibraryPath, out value) && value.Length > 0)
                        {
                            part.Propertys.PartSource = value;
                        }
                    }
                    if (data.TryGetValue(DsnGlobal.Key_IsMirrored, out value) && value == DsnGlobal.Str_True)
                    {
                        part.Mirror = true;
                    }
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        // Orientation counts quarter turns, so 1 gives 90, and FlipRotation then
                        // makes it 270. The placed part keeps this flipped value while its
                        // graphics are read; record 44 flips it back for mirrored parts.
                        part.Rotation = Convert.ToInt32(value) * 90;
                    }
                    part.Rotation = FlipRotation(part.Rotation);
                    // The part is added before the library check, so the page keeps every
                    // placement and Parts.Last() is this part for the child records that follow.
                    proj.Pages.Last().Parts.Add(part);

                    // The part is opened even when its symbol already exists, so following records
                    // still count as inside a part; PartSymbolExists then makes IsHiddenRecord
                    // skip them.
                    PartOpen = 1;
                    if (proj.Libs.Find(lib => lib.PartSource == part.Propertys.PartSource && lib.PackageName == part.Propertys.Package && lib.PartIndex == part.Propertys.PartIndex) != null)
                    {
                        PartSymbolExists = 1;
                        return proj;
                    }

                    SchPartLibData partLib = new SchPartLibData();
                    partLib.Type = DsnGlobal.Type_Part;
                    partLib.PartSource = part.Propertys.PartSource;
                    partLib.PackageName = data[DsnGlobal.Key_LibReference];
                    partLib.PartIndex = Convert.ToInt32(data[DsnGlobal.Key_CurrentPartId]);
                    partLib.PinNameVisable = true;
                    partLib.PinNumberVisable = true;
                    partLib.ValueVisable = true;
                    proj.Libs.Add(partLib);
                    return proj;
                }
                // Adds a pin to the symbol being built. A pin that matches one already in the last
                // library entry in both number and name is not added again.
                case 2:
                {
                    if (IsHiddenRecord(data) || IsOtherPart(proj, data))
                    {
                        return proj;
                    }

                    SchLibPinGraph pin = new SchLibPinGraph();
                    pin.PartType = DsnGlobal.Type_Pin;
                    // A missing name or designator becomes an empty string, so two pins lacking
                    // both count as equal in the duplicate check below.
                    if (!data.TryGetValue(DsnGlobal.Key_Name, out pin.PinName))
                    {
                        pin.PinName = string.Empty;
                    }
                    if (!data.TryGetValue(DsnGlobal.Key_Designator, out pin.PinNum))
                    {
                        pin.PinNum = string.Empty;
                    }

                    foreach (PartData item in proj.Libs.Last().Datas)
                    {
                        SchLibPinGraph existing = item as SchLibPinGraph;
                        if (existing != null && existing.PinNum == pin.PinNum && existing.PinName == pin.PinName)
                        {
                            return proj;
                        }
                    }

                    pin.PinType = DsnGlobal.Str_DefaultPinType;
                    if (data.TryGetValue(DsnGlobal.Key_Electrical, out value))
                    {
                        pin.PinType = DsnGlobal.GetPinTypeString(Convert.ToUInt32(data[DsnGlobal.Key_Electrical]));
                    }

                    PartData owner = proj.Pages.Last().Parts.Last();
                    // The low two bits of the packed pin field give its direction in quarter
                    // turns, flipped like every other rotation. The owner's rotation is then
                    // subtracted, so the direction is relative to the symbol. For example, bits 01
                    // give 90, which is flipped to 270; with the owner at 90 the pin ends at 180.
                    // A negative result is brought back into range by adding 360.
                    pin.Rotation = FlipRotation((Convert.ToInt32(data[DsnGlobal.Key_PinConglomerate]) & 3) * 90);
                    pin.Rotation = pin.Rotation - owner.Rotation;
                    if (pin.Rotation < 0)
                    {
                        pin.Rotation += 360;
                    }
                    int pinLength = Convert.ToInt32(data[DsnGlobal.Key_PinLength]);
                    pin.PinType = DsnGlobal.Str_PinType;

                    // The pin's location is its end point. It is made relative to the owner and
                    // mirrored in X for a mirrored owner. Unlike other records, it is parsed with
                    // Convert.ToInt32 and is not scaled by MilsToMms.
                    pin.EndPoint = new float[] { Convert.ToInt32(data[DsnGlobal.Key_LocationX]) - owner.StartPoint[0], Convert.ToInt32(data[DsnGlobal.Key_LocationY]) - owner.StartPoint[1] };
                    if (owner.Mirror)
                    {
                        pin.EndPoint[0] = -pin.EndPoint[0];
                    }

                    // The end point is turned by the owner's rotation in the same way
                    // ToPartCoordinates turns points. sideways marks owners turned by 90 or 270;
                    // below, it decides whether mirroring flips the pin length along X or along Y.
                    int ownerRotation = owner.Rotation;
                    bool sideways = ownerRotation == 90 || ownerRotation == 270;
                    if (ownerRotation == 90)
                    {
                        pin.EndPoint = new float[] { -pin.EndPoint[1], pin.EndPoint[0] };
                    }
                    else if (ownerRotation == 180)
                    {
                        pin.EndPoint = new float[] { -pin.EndPoint[0], -pin.EndPoint[1] };
                    }
                    else if (ownerRotation == 270)
                    {
                        pin.EndPoint = new float[] { pin.EndPoint[1], -pin.EndPoint[0] };
                    }

                    // The start point lies one pin length from the end point along the pin's
                    // direction. For an unmirrored owner, direction 0 adds the length to X, 90
                    // subtracts it from Y, 180 subtracts it from X and 270 adds it to Y. For
                    // example, end (100, 0) with length 30 and direction 0 gives start (130, 0). A
                    // mirrored owner reverses the X offsets when upright and the Y offsets when
                    // sideways. Any other owner or pin rotation leaves StartPoint unset.
                    if (ownerRotation == 0 || ownerRotation == 360 || ownerRotation == 90 || ownerRotation == 180 || ownerRotation == 270)
                    {
                        switch (pin.Rotation)
                        {
                            case 0:
                                pin.StartPoint = new float[] { pin.EndPoint[0] + (!sideways && owner.Mirror ? -pinLength : pinLength), pin.EndPoint[1] };
                                break;
                            case 90:
                                pin.StartPoint = new float[] { pin.EndPoint[0], pin.EndPoint[1] + (sideways && owner.Mirror ? pinLength : -pinLength) };
                                break;
                            case 180:
                                pin.StartPoint = new float[] { pin.EndPoint[0] + (!sideways && owner.Mirror ? pinLength : -pinLength), pin.EndPoint[1] };
                                break;
                            case 270:
                                pin.StartPoint = new float[] { pin.EndPoint[0], pin.EndPoint[1] + (sideways && owner.Mirror ? -pinLength : pinLength) };
                                break;
                        }
                    }

                    // Bits 8 and 16 of the packed field make the pin's name and number visible. A
                    // single pin with either bit clear turns that display off for the whole
                    // symbol, and nothing here turns it back on.
                    if ((Convert.ToInt32(data[DsnGlobal.Key_PinConglomerate]) & 8) == 0)
                    {
                        proj.Libs.Last().PinNameVisable = false;
                    }
                    if ((Convert.ToInt32(data[DsnGlobal.Key_PinConglomerate]) & 16) == 0)
                    {
                        proj.Libs.Last().PinNumberVisable = false;
                    }
                    pin.Color = DsnGlobal.Str_DefaultColor;
                    proj.Libs.Last().Datas.Add(pin);
                    return proj;
                }
                case 3:
                    return proj;
                // Builds a Bézier path from the numbered points X1/Y1 to Xn/Yn. The first point
                // follows the move command, and a curve command is inserted before points 2, 5, 8
                // and so on. For example, 4 points give a move to point 1 followed by one curve
                // through points 2, 3 and 4.
                case 5:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    int locationCount = Convert.ToInt32(data[DsnGlobal.Key_LocationCount]);
                    SchSvgGraph bezier = new SchSvgGraph();
                    bezier.PartType = DsnGlobal.Type_Svg;
                    bezier.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    bezier.Color = ToColorString(color);

                    string path = string.Empty;
                    for (int i = 1; i <= locationCount; i++)
                    {
                        if ((i - 1) % 3 == 1)
                        {
                            path += DsnGlobal.Svg_Curve;
                        }
                        // Inside a part, each point is made relative to the owner and passed
                        // through ToPartCoordinates; on the page it is only scaled.
                        if (PartOpen != 0)
                        {
                            PartData owner = proj.Pages.Last().Parts.Last();
                            float[] point = ToPartCoordinates(new float[]
                            {
                                (float)(Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms - owner.StartPoint[0]),
                                (float)(Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms - owner.StartPoint[1])
                            }, owner);
                            path = path + DsnGlobal.Svg_Space + point[0].ToString() + DsnGlobal.Svg_Space + point[1].ToString();
                        }
                        else
                        {
                            path = path + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms).ToString()
                                + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms).ToString();
                        }
                    }
                    // Pads the path so the last curve command gets a full set of three points. The
                    // padding repeats the last point, so the curve still ends there. For example,
                    // 5 points gives (5-1)%3 = 1, so two extra points are added; 4 points gives 0,
                    // so none are added.
                    for (int i = (locationCount - 1) % 3; i % 3 != 0; i++)
                    {
                        string lastIndex = locationCount.ToString();
                        if (PartOpen != 0)
                        {
                            PartData owner = proj.Pages.Last().Parts.Last();
                            float[] point = ToPartCoordinates(new float[]
                            {
                                (float)Convert.ToDouble(data[DsnGlobal.Key_X + lastIndex]) * MilsToMms - owner.StartPoint[0],
                                (float)Convert.ToDouble(data[DsnGlobal.Key_Y + lastIndex]) * MilsToMms - owner.StartPoint[1]
                            }, owner);
                            path = path + DsnGlobal.Svg_Space + point[0].ToString() + DsnGlobal.Svg_Space + point[1].ToString();
                        }
                        else
                        {
                            path = path + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_X + lastIndex]) * MilsToMms).ToString()
                                + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_Y + lastIndex]) * MilsToMms).ToString();
                        }
                    }
                    bezier.Svg = DsnGlobal.Svg_Move + path;

                    // The owner check comes after the path is built, so a record belonging to
                    // another part is parsed in full and then dropped.
                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        proj.Libs.Last().Datas.Add(bezier);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(bezier);
                    return proj;
                }
                // Splits a polyline into separate line segments, one for each pair of neighbouring
                // points, so n points give n-1 lines and 0 or 1 point gives none. The segments
                // take the default color, not the record's color.
                case 6:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    int locationCount = Convert.ToInt32(data[DsnGlobal.Key_LocationCount]);
                    for (int i = 1; i < locationCount; i++)
                    {
                        SchLineGraph line = new SchLineGraph();
                        line.PartType = DsnGlobal.Type_Line;
                        line.StartPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms };
                        line.EndPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_X + (i + 1).ToString()]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_Y + (i + 1).ToString()]) * MilsToMms };
                        line.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                        line.Color = DsnGlobal.Str_DefaultColor;

                        // The owner check runs inside the loop but returns from the whole method,
                        // so a record belonging to another part adds no segments.
                        if (PartOpen != 0)
                        {
                            if (IsOtherPart(proj, data))
                            {
                                return proj;
                            }
                            PartData owner = proj.Pages.Last().Parts.Last();
                            line.StartPoint = ToPartCoordinates(RelativeTo(line.StartPoint, owner), owner);
                            line.EndPoint = ToPartCoordinates(RelativeTo(line.EndPoint, owner), owner);
                            proj.Libs.Last().Datas.Add(line);
                        }
                        else
                        {
                            proj.Pages.Last().Parts.Add(line);
                        }
                    }
                    return proj;
                }
                // Builds a closed polygon path with a line command before every point after the
                // first. A solid polygon takes its area color. Inside a part, a solid polygon is
                // followed by an outline copy in the border color; on the page only the filled
                // shape is added.
                case 7:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    int locationCount = Convert.ToInt32(data[DsnGlobal.Key_LocationCount]);
                    SchSvgGraph polygon = new SchSvgGraph();
                    polygon.PartType = DsnGlobal.Type_Svg;
                    polygon.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    polygon.Color = ToColorString(color);

                    string path = string.Empty;
                    for (int i = 1; i <= locationCount; i++)
                    {
                        if (i != 1)
                        {
                            path += DsnGlobal.Svg_LineTo;
                        }
                        if (PartOpen != 0)
                        {
                            PartData owner = proj.Pages.Last().Parts.Last();
                            float[] point = ToPartCoordinates(new float[]
                            {
                                (float)Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms - owner.StartPoint[0],
                                (float)Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms - owner.StartPoint[1]
                            }, owner);
                            path = path + DsnGlobal.Svg_Space + point[0].ToString() + DsnGlobal.Svg_Space + point[1].ToString();
                        }
                        else
                        {
                            path = path + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms).ToString()
                                + DsnGlobal.Svg_Space + ((float)Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms).ToString();
                        }
                    }
                    // Key_IsSolid must be present, because the indexer throws KeyNotFoundException
                    // for a missing key.
                    if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                    {
                        color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                        polygon.FillStyle = DsnGlobal.Str_FillSolid;
                        polygon.Color = ToColorString(color);
                    }
                    polygon.Svg = DsnGlobal.Svg_Move + path + DsnGlobal.Svg_Close;

                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        proj.Libs.Last().Datas.Add(polygon);
                        if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                        {
                            SchSvgGraph outline = new SchSvgGraph();
                            outline.PartType = DsnGlobal.Type_Svg;
                            color = int.Parse(data[DsnGlobal.Key_Color]);
                            outline.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                            outline.Color = ToColorString(color);
                            outline.Svg = polygon.Svg;
                            proj.Libs.Last().Datas.Add(outline);
                        }
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(polygon);
                    return proj;
                }
                // Stores the ellipse as its bounding box, built from the centre and the radii: the
                // start point is the left, top corner (x - rx, y + ry) and the end point is the
                // right, bottom corner. For example, centre (100, 200) with radii 10 and 5 gives
                // (90, 205) to (110, 195).
                case 8:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchEllipseGraph ellipse = new SchEllipseGraph();
                    ellipse.PartType = DsnGlobal.Type_Ellipse;
                    float radiusX = (float)Convert.ToDouble(data[DsnGlobal.Key_Radius]);
                    float radiusY = (float)Convert.ToDouble(data[DsnGlobal.Key_SecondaryRadius]);
                    ellipse.StartPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_LocationX]) * MilsToMms - radiusX, (float)Convert.ToDouble(data[DsnGlobal.Key_LocationY]) * MilsToMms + radiusY };
                    ellipse.EndPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_LocationX]) * MilsToMms + radiusX, (float)Convert.ToDouble(data[DsnGlobal.Key_LocationY]) * MilsToMms - radiusY };
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        ellipse.Rotation = Convert.ToInt32(value) * 90;
                    }
                    ellipse.Rotation = FlipRotation(ellipse.Rotation);
                    // The ellipse takes the border color; a solid one takes its area color
                    // instead.
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    ellipse.Color = ToColorString(color);
                    if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                    {
                        color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                        ellipse.FillStyle = DsnGlobal.Str_FillSolid;
                        ellipse.Color = ToColorString(color);
                    }

                    // Inside a part, both corners are made relative and transformed. An outline
                    // ellipse in the border color is then always added after the shape, whether or
                    // not the shape is solid, and it shares the shape's corner arrays.
                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        ellipse.StartPoint = ToPartCoordinates(RelativeTo(ellipse.StartPoint, owner), owner);
                        ellipse.EndPoint = ToPartCoordinates(RelativeTo(ellipse.EndPoint, owner), owner);
                        proj.Libs.Last().Datas.Add(ellipse);

                        SchEllipseGraph outline = new SchEllipseGraph();
                        outline.PartType = DsnGlobal.Type_Ellipse;
                        outline.StartPoint = ellipse.StartPoint;
                        outline.EndPoint = ellipse.EndPoint;
                        outline.Rotation = ellipse.Rotation;
                        color = int.Parse(data[DsnGlobal.Key_Color]);
                        outline.Color = ToColorString(color);
                        proj.Libs.Last().Datas.Add(outline);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(ellipse);
                    return proj;
                }
                // Builds a rounded rectangle from the location to the corner, with the given
                // corner radii. Inside a part, the shape and then an outline copy in the border
                // color are both added, sharing the same corner arrays; on the page only the shape
                // is added.
                case 10:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchEllipseGraph roundBox = new SchEllipseGraph();
                    roundBox.PartType = DsnGlobal.Type_Box;
                    roundBox.RadiusX = (float)Convert.ToDouble(data[DsnGlobal.Key_CornerXRadius]);
                    roundBox.RadiusY = (float)Convert.ToDouble(data[DsnGlobal.Key_CornerYRadius]);
                    roundBox.StartPoint = ReadLocation(data);
                    roundBox.EndPoint = ReadCorner(data);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    roundBox.Color = ToColorString(color);
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        roundBox.Rotation = Convert.ToInt32(value) * 90;
                    }
                    roundBox.Rotation = FlipRotation(roundBox.Rotation);
                    if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                    {
                        color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                        roundBox.FillStyle = DsnGlobal.Str_FillSolid;
                        roundBox.Color = ToColorString(color);
                    }

                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        roundBox.StartPoint = ToPartCoordinates(RelativeTo(roundBox.StartPoint, owner), owner);
                        roundBox.EndPoint = ToPartCoordinates(RelativeTo(roundBox.EndPoint, owner), owner);

                        SchEllipseGraph outline = new SchEllipseGraph();
                        outline.PartType = DsnGlobal.Type_Box;
                        outline.RadiusX = roundBox.RadiusX;
                        outline.RadiusY = roundBox.RadiusY;
                        outline.StartPoint = roundBox.StartPoint;
                        outline.EndPoint = roundBox.EndPoint;
                        outline.Rotation = roundBox.Rotation;
                        color = int.Parse(data[DsnGlobal.Key_Color]);
                        outline.Color = ToColorString(color);
                        proj.Libs.Last().Datas.Add(roundBox);
                        proj.Libs.Last().Datas.Add(outline);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(roundBox);
                    return proj;
                }
                // Builds an elliptical arc. Its end points are the centre plus each radius times
                // the cosine or sine of the start and end angles, in degrees. largeArc is set when
                // the sweep, end minus start with 360 added when that is not positive, exceeds
                // 180. For example, start 0 and end 270 sweep 270, giving 1. Start 270 and end 90
                // sweep exactly 180, giving 0. Equal angles count as 360 and give 1.
                case 11:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchSvgGraph arc = new SchSvgGraph();
                    arc.PartType = DsnGlobal.Type_Svg;
                    arc.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    arc.StartPoint = ReadLocation(data);
                    arc.Rotation = 0;
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        arc.Rotation = Convert.ToInt32(value) * 90;
                    }
                    arc.Rotation = FlipRotation(arc.Rotation);

                    // A missing start or end angle counts as 0 degrees.
                    float startAngle = 0f;
                    if (data.TryGetValue(DsnGlobal.Key_StartAngle, out value))
                    {
                        startAngle = (float)Convert.ToDouble(data[DsnGlobal.Key_StartAngle]);
                    }
                    float endAngle = 0f;
                    if (data.TryGetValue(DsnGlobal.Key_EndAngle, out value))
                    {
                        endAngle = (float)Convert.ToDouble(data[DsnGlobal.Key_EndAngle]);
                    }
                    float radiusX = (float)Convert.ToDouble(data[DsnGlobal.Key_Radius]);
                    float radiusY = (float)Convert.ToDouble(data[DsnGlobal.Key_SecondaryRadius]);
                    int largeArc = 0;
                    if ((endAngle - startAngle > 0f ? endAngle - startAngle : endAngle - startAngle + 360f) > 180f)
                    {
                        largeArc = 1;
                    }
                    double endRadians = endAngle * Math.PI / 180d;
                    double startRadians = startAngle * Math.PI / 180d;
                    double startX = arc.StartPoint[0] + radiusX * Math.Cos(startRadians);
                    double startY = arc.StartPoint[1] + radiusY * Math.Sin(startRadians);
                    double endX = arc.StartPoint[0] + radiusX * Math.Cos(endRadians);
                    double endY = arc.StartPoint[1] + radiusY * Math.Sin(endRadians);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    arc.Color = ToColorString(color);

                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        arc.StartPoint = RelativeTo(arc.StartPoint, owner);
                        float fromX = (float)(startX - owner.StartPoint[0]);
                        float fromY = (float)(startY - owner.StartPoint[1]);
                        float toX = (float)(endX - owner.StartPoint[0]);
                        float toY = (float)(endY - owner.StartPoint[1]);
                        float swap;
                        // Mirroring negates X and then swaps the start and end points, so the path
                        // still runs the same way round after the reflection while the sweep flag
                        // stays unchanged.
                        if (owner.Mirror)
                        {
                            arc.StartPoint[0] = -arc.StartPoint[0];
                            fromX = -fromX;
                            toX = -toX;
                            swap = fromX;
                            fromX = toX;
                            toX = swap;
                            swap = fromY;
                            fromY = toY;
                            toY = swap;
                        }
                        // A quarter turn also swaps the two radii, since the X radius then lies
                        // along Y. The centre, kept in arc.StartPoint, is turned as well but is
                        // not part of the path.
                        switch (owner.Rotation)
                        {
                            case 90:
                                arc.StartPoint = new float[] { -arc.StartPoint[1], arc.StartPoint[0] };
                                swap = fromX;
                                fromX = -fromY;
                                fromY = swap;
                                swap = toX;
                                toX = -toY;
                                toY = swap;
                                swap = radiusX;
                                radiusX = radiusY;
                                radiusY = swap;
                                break;
                            case 180:
                                arc.StartPoint = new float[] { -arc.StartPoint[0], -arc.StartPoint[1] };
                                fromX = -fromX;
                                fromY = -fromY;
                                toX = -toX;
                                toY = -toY;
                                break;
                            case 270:
                                arc.StartPoint = new float[] { arc.StartPoint[1], -arc.StartPoint[0] };
                                swap = fromX;
                                fromX = fromY;
                                fromY = -swap;
                                swap = toX;
                                toX = toY;
                                toY = -swap;
                                swap = radiusX;
                                radiusX = radiusY;
                                radiusY = swap;
                                break;
                        }
                        arc.Svg = DsnGlobal.Svg_Move + fromX.ToString() + DsnGlobal.Svg_Space + fromY.ToString() + DsnGlobal.Svg_Arc + radiusX.ToString() + DsnGlobal.Svg_Space + radiusY.ToString()
                            + DsnGlobal.Svg_ArcFlags + largeArc.ToString() + DsnGlobal.Svg_ArcSweep + toX.ToString() + DsnGlobal.Svg_Space + toY.ToString();
                        proj.Libs.Last().Datas.Add(arc);
                        return proj;
                    }
                    // On the page, the path uses the computed double values directly, and the
                    // centre stays in StartPoint.
                    arc.Svg = DsnGlobal.Svg_Move + startX.ToString() + DsnGlobal.Svg_Space + startY.ToString() + DsnGlobal.Svg_Arc + radiusX.ToString() + DsnGlobal.Svg_Space + radiusY.ToString()
                        + DsnGlobal.Svg_ArcFlags + largeArc.ToString() + DsnGlobal.Svg_ArcSweep + endX.ToString() + DsnGlobal.Svg_Space + endY.ToString();
                    proj.Pages.Last().Parts.Add(arc);
                    return proj;
                }
                // Builds a circular arc with a single radius, using the same angle defaults as the
                // elliptical arc.
                case 12:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchSvgGraph arc = new SchSvgGraph();
                    arc.PartType = DsnGlobal.Type_Svg;
                    arc.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    arc.StartPoint = ReadLocation(data);
                    arc.Rotation = 0;
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        arc.Rotation = Convert.ToInt32(value) * 90;
                    }
                    arc.Rotation = FlipRotation(arc.Rotation);

                    float startAngle = 0f;
                    if (data.TryGetValue(DsnGlobal.Key_StartAngle, out value))
                    {
                        startAngle = (float)Convert.ToDouble(data[DsnGlobal.Key_StartAngle]);
                    }
                    float endAngle = 0f;
                    if (data.TryGetValue(DsnGlobal.Key_EndAngle, out value))
                    {
                        endAngle = (float)Convert.ToDouble(data[DsnGlobal.Key_EndAngle]);
                    }
                    float radius = (float)Convert.ToDouble(data[DsnGlobal.Key_Radius]);

                    // An end angle of exactly 360 is stored as a full circle: an ellipse over the
                    // square bounding box around the centre, in the border color.
                    if (endAngle == 360f)
                    {
                        SchEllipseGraph circle = new SchEllipseGraph();
                        circle.PartType = DsnGlobal.Type_Ellipse;
                        circle.StartPoint = new float[] { arc.StartPoint[0] - radius, arc.StartPoint[1] + radius };
                        circle.EndPoint = new float[] { arc.StartPoint[0] + radius, arc.StartPoint[1] - radius };
                        circle.LineWidth = arc.LineWidth;
                        circle.Rotation = 0;
                        color = int.Parse(data[DsnGlobal.Key_Color]);
                        circle.Color = ToColorString(color);
                        if (PartOpen != 0)
                        {
                            if (IsOtherPart(proj, data))
                            {
                                return proj;
                            }
                            PartData owner = proj.Pages.Last().Parts.Last();
                            circle.StartPoint = ToPartCoordinates(RelativeTo(circle.StartPoint, owner), owner);
                            circle.EndPoint = ToPartCoordinates(RelativeTo(circle.EndPoint, owner), owner);
                            proj.Libs.Last().Datas.Add(circle);
                            return proj;
                        }
                        proj.Pages.Last().Parts.Add(circle);
                        return proj;
                    }

                    // The sweep and end-point rules are the same as for the elliptical arc, with
                    // the single radius used on both axes.
                    int largeArc = 0;
                    if ((endAngle - startAngle > 0f ? endAngle - startAngle : endAngle - startAngle + 360f) > 180f)
                    {
                        largeArc = 1;
                    }
                    double endRadians = endAngle * Math.PI / 180d;
                    double startRadians = startAngle * Math.PI / 180d;
                    double startX = arc.StartPoint[0] + radius * Math.Cos(startRadians);
                    double startY = arc.StartPoint[1] + radius * Math.Sin(startRadians);
                    double endX = arc.StartPoint[0] + radius * Math.Cos(endRadians);
                    double endY = arc.StartPoint[1] + radius * Math.Sin(endRadians);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    arc.Color = ToColorString(color);

                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        arc.StartPoint = RelativeTo(arc.StartPoint, owner);
                        startX -= owner.StartPoint[0];
                        startY -= owner.StartPoint[1];
                        endX -= owner.StartPoint[0];
                        endY -= owner.StartPoint[1];
                        float swap;
                        // The mirror and rotation steps match the elliptical arc but work on the
                        // double coordinates; no radius swap is needed.
                        if (owner.Mirror)
                        {
                            startX = -startX;
                            endX = -endX;
                            swap = (float)startX;
                            startX = endX;
                            endX = swap;
                            swap = (float)startY;
                            startY = endY;
                            endY = swap;
                        }
                        switch (owner.Rotation)
                        {
                            case 90:
                                swap = (float)startX;
                                startX = -startY;
                                startY = swap;
                                swap = (float)endX;
                                endX = -endY;
                                endY = swap;
                                break;
                            case 180:
                                startX = -startX;
                                startY = -startY;
                                endX = -endX;
                                endY = -endY;
                                break;
                            case 270:
                                swap = (float)startX;
                                startX = startY;
                                startY = -swap;
                                swap = (float)endX;
                                endX = endY;
                                endY = -swap;
                                break;
                        }
                        // Both radii in the path are the record's radius text, copied as written,
                        // not the parsed number.
                        arc.Svg = DsnGlobal.Svg_Move + startX.ToString() + DsnGlobal.Svg_Space + startY.ToString() + DsnGlobal.Svg_Arc + data[DsnGlobal.Key_Radius] + DsnGlobal.Svg_Space + data[DsnGlobal.Key_Radius]
                            + DsnGlobal.Svg_ArcFlags + largeArc.ToString() + DsnGlobal.Svg_ArcSweep + endX.ToString() + DsnGlobal.Svg_Space + endY.ToString();
                        proj.Libs.Last().Datas.Add(arc);
                        return proj;
                    }
                    arc.Svg = DsnGlobal.Svg_Move + startX.ToString() + DsnGlobal.Svg_Space + startY.ToString() + DsnGlobal.Svg_Arc + data[DsnGlobal.Key_Radius] + DsnGlobal.Svg_Space + data[DsnGlobal.Key_Radius]
                        + DsnGlobal.Svg_ArcFlags + largeArc.ToString() + DsnGlobal.Svg_ArcSweep + endX.ToString() + DsnGlobal.Svg_Space + endY.ToString();
                    proj.Pages.Last().Parts.Add(arc);
                    return proj;
                }
                // Builds a straight line from the location to the corner with the record's width
                // and border color. Inside a part, the points are transformed by the owner only;
                // the line's own rotation is just stored.
                case 13:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchLineGraph line = new SchLineGraph();
                    line.PartType = DsnGlobal.Type_Line;
                    line.StartPoint = ReadLocation(data);
                    line.EndPoint = ReadCorner(data);
                    line.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        line.Rotation = Convert.ToInt32(value) * 90;
                    }
                    line.Rotation = FlipRotation(line.Rotation);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    line.Color = ToColorString(color);
                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        line.StartPoint = ToPartCoordinates(RelativeTo(line.StartPoint, owner), owner);
                        line.EndPoint = ToPartCoordinates(RelativeTo(line.EndPoint, owner), owner);
                        proj.Libs.Last().Datas.Add(line);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(line);
                    return proj;
                }
                // Builds a rectangle from the location to the corner, using the same fill and
                // outline rule as the polygon. PartOpen is compared with 1 here, which matches the
                // other cases because it only takes the values 0 and 1.
                case 14:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchBoxGraph box = new SchBoxGraph();
                    box.PartType = DsnGlobal.Type_Box;
                    box.StartPoint = ReadLocation(data);
                    box.EndPoint = ReadCorner(data);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    box.Color = ToColorString(color);
                    if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                    {
                        color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                        box.FillStyle = DsnGlobal.Str_FillSolid;
                        box.Color = ToColorString(color);
                    }

                    if (PartOpen == 1)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        box.StartPoint = ToPartCoordinates(RelativeTo(box.StartPoint, owner), owner);
                        box.EndPoint = ToPartCoordinates(RelativeTo(box.EndPoint, owner), owner);
                        proj.Libs.Last().Datas.Add(box);
                        if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                        {
                            SchBoxGraph outline = new SchBoxGraph();
                            outline.PartType = DsnGlobal.Type_Box;
                            color = int.Parse(data[DsnGlobal.Key_Color]);
                            outline.StartPoint = box.StartPoint;
                            outline.EndPoint = box.EndPoint;
                            outline.Color = ToColorString(color);
                            proj.Libs.Last().Datas.Add(outline);
                        }
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(box);
                    return proj;
                }
                // Builds a box from the location with width XSize and height YSize, extending
                // right and down. For example, location (100, 500) with size 200 by 100 ends at
                // (300, 400).
                case 15:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchBoxGraph sheetBox = new SchBoxGraph();
                    sheetBox.PartType = DsnGlobal.Type_Box;
                    sheetBox.StartPoint = ReadLocation(data);
                    sheetBox.EndPoint = new float[] { sheetBox.StartPoint[0] + (float)Convert.ToDouble(data[DsnGlobal.Key_XSize]) * MilsToMms, sheetBox.StartPoint[1] - (float)Convert.ToDouble(data[DsnGlobal.Key_YSize]) * MilsToMms };
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    sheetBox.Color = ToColorString(color);
                    if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                    {
                        color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                        sheetBox.FillStyle = DsnGlobal.Str_FillSolid;
                        sheetBox.Color = ToColorString(color);
                    }
                    // The corners are kept in page coordinates, before any part transform, for the
                    // record 16 entries that follow.
                    SheetSymbolStartPoint = sheetBox.StartPoint;
                    SheetSymbolEndPoint = sheetBox.EndPoint;

                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        sheetBox.StartPoint = RelativeTo(sheetBox.StartPoint, owner);
                        // The end corner is rebuilt from the already shifted start point.
                        sheetBox.EndPoint = new float[]
                        {
                            sheetBox.StartPoint[0] + (float)Convert.ToDouble(data[DsnGlobal.Key_XSize]) * MilsToMms,
                            sheetBox.StartPoint[1] - (float)Convert.ToDouble(data[DsnGlobal.Key_YSize]) * MilsToMms
                        };
                        sheetBox.StartPoint = ToPartCoordinates(sheetBox.StartPoint, owner);
                        sheetBox.EndPoint = ToPartCoordinates(sheetBox.EndPoint, owner);
                        proj.Libs.Last().Datas.Add(sheetBox);
                        if (data[DsnGlobal.Key_IsSolid] == DsnGlobal.Str_True)
                        {
                            SchBoxGraph outline = new SchBoxGraph();
                            outline.PartType = DsnGlobal.Type_Box;
                            color = int.Parse(data[DsnGlobal.Key_Color]);
                            outline.StartPoint = sheetBox.StartPoint;
                            outline.EndPoint = sheetBox.EndPoint;
                            outline.Color = ToColorString(color);
                            proj.Libs.Last().Datas.Add(outline);
                        }
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(sheetBox);
                    return proj;
                }
                // Adds a sheet entry on an edge of the last record 15 box. Style 1 puts it on the
                // right edge at rotation 180, 2 on the top edge at 90, 3 on the bottom edge at
                // 270, and 0 or a missing style on the left edge. The distance is counted in tens,
                // so 3 gives 30, measured down from the top on the side edges and in from the left
                // on the top and bottom; with no distance it is 10.
                case 16:
                {
                    SchPartData entry = new SchPartData();
                    entry.PartType = DsnGlobal.Type_Port;
                    if (data.TryGetValue(DsnGlobal.Key_Style, out value) && value.Length > 0)
                    {
                        entry.Rotation = Convert.ToInt32(value);
                    }
                    if (data.TryGetValue(DsnGlobal.Key_IOType, out value))
                    {
                        Convert.ToInt32(value);
                    }
                    entry.Propertys.Package = DsnGlobal.Str_SheetEntryPackage;
                    entry.Propertys.PartSource = string.Empty;
                    entry.Propertys.PartIndex = 0;
                    int distance = 10;
                    if (data.TryGetValue(DsnGlobal.Key_DistanceFromTop, out value))
                    {
                        distance = Convert.ToInt32(value) * 10;
                    }
                    switch (entry.Rotation)
                    {
                        case 1:
                            entry.Rotation = 180;
                            entry.StartPoint = new float[] { SheetSymbolEndPoint[0] * MilsToMms, (SheetSymbolStartPoint[1] - distance) * MilsToMms };
                            break;
                        case 2:
                            entry.Rotation = 90;
                            entry.StartPoint = new float[] { (SheetSymbolStartPoint[0] + distance) * MilsToMms, SheetSymbolStartPoint[1] * MilsToMms };
                            break;
                        case 3:
                            entry.StartPoint = new float[] { (SheetSymbolStartPoint[0] + distance) * MilsToMms, SheetSymbolEndPoint[1] * MilsToMms };
                            entry.Rotation = 270;
                            break;
                        default:
                            entry.StartPoint = new float[] { SheetSymbolStartPoint[0] * MilsToMms, (SheetSymbolStartPoint[1] - distance) * MilsToMms };
                            break;
                    }
                    entry.Propertys.PartIndex = 0;
                    entry.Propertys.PartSource = string.Empty;
                    entry.Propertys.Value = data[DsnGlobal.Key_Name];
                    entry.Propertys.DispValue = true;
                    entry.Propertys.DispReference = true;
                    proj.Pages.Last().Parts.Add(entry);
                    // Sheet entries share one symbol per package, built from the colors of the
                    // first entry; later entries only add their placement.
                    if (proj.Libs.Find(lib => lib.Type == entry.PartType && lib.PackageName == entry.Propertys.Package) != null)
                    {
                        return proj;
                    }

                    // The symbol holds a filled shape and its outline from the same preset path,
                    // an empty text label at (25, 5), and a zero-length pin at the origin.
                    SchPartLibData entryLib = new SchPartLibData();
                    entryLib.Type = DsnGlobal.Type_Port;
                    entryLib.PartSource = string.Empty;
                    entryLib.PackageName = entry.Propertys.Package;
                    entryLib.Value = DsnGlobal.Str_SheetEntryValue;
                    entryLib.ValueVisable = true;

                    SchSvgGraph fill = new SchSvgGraph();
                    fill.PartType = DsnGlobal.Type_Svg;
                    fill.LineWidth = 1;
                    fill.FillStyle = DsnGlobal.Str_FillSolid;
                    color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                    fill.Color = ToColorString(color);
                    fill.Svg = DsnGlobal.Svg_SheetEntry;

                    SchSvgGraph outline = new SchSvgGraph();
                    outline.PartType = DsnGlobal.Type_Svg;
                    outline.LineWidth = 1;
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    outline.Color = ToColorString(color);
                    outline.Svg = DsnGlobal.Svg_SheetEntry;
                    entryLib.Datas.Add(fill);
                    entryLib.Datas.Add(outline);

                    SchTextGraph label = new SchTextGraph();
                    label.PartType = DsnGlobal.Type_Text;
                    label.Text = string.Empty;
                    label.StartPoint = new float[] { 25 * MilsToMms, 5 * MilsToMms };
                    label.FillStyle = DsnGlobal.Str_FillSolid;
                    color = int.Parse(data[DsnGlobal.Key_TextColor]);
                    label.Color = ToColorString(color);
                    entryLib.Datas.Add(label);

                    SchLibPinGraph entryPin = new SchLibPinGraph();
                    entryPin.PinType = DsnGlobal.Str_DefaultPinType;
                    entryPin.PinName = DsnGlobal.Type_Port;
                    entryPin.PartType = DsnGlobal.Type_Pin;
                    entryPin.StartPoint = new float[2];
                    entryPin.EndPoint = new float[2];
                    entryLib.Datas.Add(entryPin);
                    proj.Libs.Add(entryLib);
                    return proj;
                }
                // Adds a power object or a cross-sheet connector. The style number picks the
                // package and the graphics, which are drawn in this record's color.
                case 17:
                {
                    SchPartData power = new SchPartData();
                    power.PartType = DsnGlobal.Type_Power;
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        power.Rotation = Convert.ToInt32(value) * 90;
                    }
                    power.Rotation = FlipRotation(power.Rotation);
                    // The placement point comes from the location; the value shown is the record's
                    // text.
                    power.StartPoint = ReadLocation(data);
                    int style = 0;
                    if (data.TryGetValue(DsnGlobal.Key_PowerStyle, out value))
                    {
                        style = Convert.ToInt32(value);
                    }
                    power.Propertys.PartIndex = 0;
                    power.Propertys.PartSource = string.Empty;
                    power.Propertys.Value = data[DsnGlobal.Key_Text];

                    SchPartLibData powerLib = new SchPartLibData();
                    powerLib.Type = DsnGlobal.Type_Power;
                    powerLib.PartSource = string.Empty;
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    string colorText = ToColorString(color);
                    string package = string.Empty;
                    powerLib.ValueVisable = true;

                    string flag;
                    if (!data.TryGetValue(DsnGlobal.Key_ShowNetName, out flag))
                    {
                        flag = string.Empty;
                    }
                    // This replaces the true set just above: only a flag equal to Str_True shows
                    // the value, and a missing flag hides it.
                    powerLib.ValueVisable = flag == DsnGlobal.Str_True;

                    if (!data.TryGetValue(DsnGlobal.Key_IsCrossSheetConnector, out flag))
                    {
                        flag = string.Empty;
                    }
                    // A cross-sheet connector is stored as an off-sheet symbol whose package names
                    // its style. All connectors of one style share a single symbol, built from the
                    // first one's color.
                    if (flag == DsnGlobal.Str_True)
                    {
                        power.PartType = DsnGlobal.Type_OffSheet;
                        powerLib.Type = DsnGlobal.Type_OffSheet;
                        package = Pkg_OffSheetStyle + style.ToString();
                        switch (style)
                        {
                            case 0:
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle0A, colorText));
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle0B, colorText));
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle0C, colorText));
                                break;
                            case 1:
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle1A, colorText));
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle1B, colorText));
                                powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_OffSheetStyle1C, colorText));
                                break;
                        }
                        power.Propertys.Package = package;
                        powerLib.PackageName = package;
                        proj.Pages.Last().Parts.Add(power);
                        if (proj.Libs.Find(lib => lib.Type == power.PartType && lib.PackageName == power.Propertys.Package) != null)
                        {
                            return proj;
                        }
                        proj.Libs.Add(powerLib);
                        return proj;
                    }

                    // Styles 0 to 10 each have a package name and fixed graphics; styles 2 and 3
                    // draw the same lines but keep separate packages. Any other style leaves the
                    // package empty and the symbol without graphics.
                    switch (style)
                    {
                        case 0:
                            package = DsnGlobal.Pkg_PowerStyle0;
                            powerLib.Datas.Add(NewLine(0f, 0f, 5f, 0f, colorText));
                            powerLib.Datas.Add(NewEllipse(5f, 2.5f, 10f, -2.5f, colorText));
                            break;
                        case 1:
                            package = DsnGlobal.Pkg_PowerStyle1;
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle1, colorText));
                            break;
                        case 2:
                            package = DsnGlobal.Pkg_PowerStyle2;
                            powerLib.Datas.Add(NewLine(0f, 0f, 10f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(10f, 5f, 10f, -5f, colorText));
                            break;
                        case 3:
                            package = DsnGlobal.Pkg_PowerStyle3;
                            powerLib.Datas.Add(NewLine(0f, 0f, 10f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(10f, 5f, 10f, -5f, colorText));
                            break;
                        case 4:
                            package = DsnGlobal.Pkg_PowerStyle4;
                            powerLib.Datas.Add(NewLine(0f, 0f, 10f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(10f, 10f, 10f, -10f, colorText));
                            powerLib.Datas.Add(NewLine(13f, 7.5f, 13f, -7.5f, colorText));
                            powerLib.Datas.Add(NewLine(16f, 5f, 16f, -5f, colorText));
                            powerLib.Datas.Add(NewLine(19f, 2f, 19f, -2f, colorText));
                            break;
                        case 5:
                            package = DsnGlobal.Pkg_PowerStyle5;
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle5, colorText));
                            break;
                        case 6:
                            package = DsnGlobal.Pkg_PowerStyle6;
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle6A, colorText));
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle6B, colorText));
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle6C, colorText));
                            break;
                        case 7:
                            package = DsnGlobal.Pkg_PowerStyle7;
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle7A, colorText));
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle7B, colorText));
                            powerLib.Datas.Add(NewSvg(DsnGlobal.Svg_PowerStyle7C, colorText));
                            break;
                        case 8:
                            package = DsnGlobal.Pkg_PowerStyle8;
                            powerLib.Datas.Add(NewLine(0f, 0f, 15f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(15f, 10f, 15f, -10f, colorText));
                            powerLib.Datas.Add(NewLine(20f, 6f, 20f, -6f, colorText));
                            powerLib.Datas.Add(NewLine(25f, 2f, 25f, -2f, colorText));
                            break;
                        case 9:
                            package = DsnGlobal.Pkg_PowerStyle9;
                            powerLib.Datas.Add(NewLine(0f, 0f, 15f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(15f, 10f, 15f, -10f, colorText));
                            powerLib.Datas.Add(NewLine(20f, 6f, 20f, -6f, colorText));
                            powerLib.Datas.Add(NewLine(25f, 2f, 25f, -2f, colorText));
                            powerLib.Datas.Add(NewEllipse(3f, 12f, 27f, -12f, colorText));
                            break;
                        case 10:
                            package = DsnGlobal.Pkg_PowerStyle10;
                            powerLib.Datas.Add(NewLine(0f, 0f, 20f, 0f, colorText));
                            powerLib.Datas.Add(NewLine(20f, 10f, 20f, -10f, colorText));
                            break;
                    }
                    // The placement is always added. The symbol just built is kept only when no
                    // library entry has the same type and package, so the first object of each
                    // package fixes its color.
                    power.Propertys.Package = package;
                    powerLib.PackageName = package;
                    proj.Pages.Last().Parts.Add(power);
                    if (proj.Libs.Find(lib => lib.Type == power.PartType && lib.PackageName == power.Propertys.Package) != null)
                    {
                        return proj;
                    }
                    proj.Libs.Add(powerLib);
                    return proj;
                }
                // Adds a port whose width is 30 and height 10 unless the record gives them. The IO
                // type picks the shapes: 0 and 1 give a box, 2 gives a box whose fill uses
                // Svg_PortEdgeAlt for its last edge, and 3 gives an arrow. Any other type leaves
                // both paths unset.
                case 18:
                {
                    SchPartData port = new SchPartData();
                    port.PartType = DsnGlobal.Type_Port;
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        port.Rotation = Convert.ToInt32(value) * 90;
                    }
                    port.Rotation = FlipRotation(port.Rotation);
                    int ioType = 0;
                    if (data.TryGetValue(DsnGlobal.Key_IOType, out value))
                    {
                        ioType = Convert.ToInt32(value);
                    }
                    int width = 30;
                    if (data.TryGetValue(DsnGlobal.Key_Width, out value))
                    {
                        width = Convert.ToInt32(value);
                    }
                    int height = 10;
                    if (data.TryGetValue(DsnGlobal.Key_Height, out value))
                    {
                        height = Convert.ToInt32(value);
                    }
                    // The package name combines the IO type with the height text, the width and the
                    // name. After the TryGetValue calls above, value holds the height string, or
                    // null when there is no height key. Ports of different shape or label
                    // therefore get separate symbols.
                    port.Propertys.Package = DsnGlobal.Str_PortPackagePrefix + ioType.ToString() + DsnGlobal.Str_PortPackageSeparator + value
                        + DsnGlobal.Str_PortPackageSeparator + width.ToString() + DsnGlobal.Str_PortPackageSeparator + data[DsnGlobal.Key_Name];
                    port.Propertys.PartSource = string.Empty;
                    port.Propertys.PartIndex = 0;
                    port.StartPoint = ReadLocation(data);
                    port.Propertys.Value = data[DsnGlobal.Key_Name];
                    port.Propertys.DispValue = true;
                    port.Propertys.DispReference = true;
                    proj.Pages.Last().Parts.Add(port);
                    // Ports that share IO type, height, width and name share one symbol, drawn in
                    // the colors of the first port.
                    if (proj.Libs.Find(lib => lib.Type == port.PartType && lib.PackageName == port.Propertys.Package) != null)
                    {
                        return proj;
                    }

                    SchPartLibData portLib = new SchPartLibData();
                    portLib.Type = DsnGlobal.Type_Port;
                    portLib.PartSource = string.Empty;
                    portLib.PackageName = port.Propertys.Package;
                    portLib.Value = port.Propertys.Package;
                    portLib.ValueVisable = true;

                    SchSvgGraph fill = new SchSvgGraph();
                    fill.PartType = DsnGlobal.Type_Svg;
                    fill.LineWidth = 1;
                    fill.FillStyle = DsnGlobal.Str_FillSolid;
                    color = int.Parse(data[DsnGlobal.Key_AreaColor]);
                    fill.Color = ToColorString(color);

                    SchSvgGraph outline = new SchSvgGraph();
                    outline.PartType = DsnGlobal.Type_Svg;
                    outline.LineWidth = 1;
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    outline.Color = ToColorString(color);

                    switch (ioType)
                    {
                        case 0:
                        case 1:
                            fill.Svg = PortBoxSvg(height, width, DsnGlobal.Svg_PortEdge);
                            outline.Svg = PortBoxSvg(height, width, DsnGlobal.Svg_PortEdge);
                            break;
                        case 2:
                            fill.Svg = PortBoxSvg(height, width, DsnGlobal.Svg_PortEdgeAlt);
                            outline.Svg = PortBoxSvg(height, width, DsnGlobal.Svg_PortEdge);
                            break;
                        case 3:
                            fill.Svg = PortArrowSvg(height, width);
                            outline.Svg = PortArrowSvg(height, width);
                            break;
                    }
                    portLib.Datas.Add(fill);
                    portLib.Datas.Add(outline);

                    SchTextGraph label = new SchTextGraph();
                    label.PartType = DsnGlobal.Type_Text;
                    label.Text = data[DsnGlobal.Key_Name];
                    // The label carries the port name, placed 10 along and 5 up from the symbol
                    // origin.
                    label.StartPoint = new float[] { 10 * MilsToMms, 5 * MilsToMms };
                    label.FillStyle = DsnGlobal.Str_FillSolid;
                    color = int.Parse(data[DsnGlobal.Key_TextColor]);
                    label.Color = ToColorString(color);
                    portLib.Datas.Add(label);
                    proj.Libs.Add(portLib);
                    return proj;
                }
                // Turns each segment of the polyline into a separate wire between neighbouring
                // points, so n points give n-1 wires. For record 26 the width is doubled and 2 is
                // added, so a width of 1 becomes 4. Wires always go onto the page, even while a
                // part is open.
                case 26:
                case 27:
                {
                    int locationCount = Convert.ToInt32(data[DsnGlobal.Key_LocationCount]);
                    for (int i = 1; i < locationCount; i++)
                    {
                        SchLineGraph wire = new SchLineGraph();
                        wire.PartType = DsnGlobal.Type_Wire;
                        wire.StartPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_X + i.ToString()]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_Y + i.ToString()]) * MilsToMms };
                        wire.EndPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_X + (i + 1).ToString()]) * MilsToMms, (float)Convert.ToDouble(data[DsnGlobal.Key_Y + (i + 1).ToString()]) * MilsToMms };
                        wire.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                        if (record == 26)
                        {
                            wire.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]) * 2 + 2;
                        }
                        color = int.Parse(data[DsnGlobal.Key_Color]);
                        wire.Color = ToColorString(color);
                        proj.Pages.Last().Parts.Add(wire);
                    }
                    return proj;
                }
                // Adds a junction at the location in the record's color, always on the page and
                // never rotated or mirrored.
                case 29:
                {
                    SchJunctionGraph junction = new SchJunctionGraph();
                    junction.PartType = DsnGlobal.Type_Junction;
                    junction.StartPoint = ReadLocation(data);
                    junction.Rotation = 0;
                    junction.Mirror = false;
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    junction.Color = ToColorString(color);
                    proj.Pages.Last().Parts.Add(junction);
                    return proj;
                }
                // Builds a text frame from the location to the corner, both raised by 10 in Y.
                // Inside a part, the corners are only made relative; they are not mirrored or
                // rotated.
                case 28:
                case 209:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchTextGraph frame = new SchTextGraph();
                    frame.PartType = DsnGlobal.Type_Text;
                    frame.Text = data[DsnGlobal.Key_Text];
                    frame.StartPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_LocationX]) * MilsToMms, ((float)Convert.ToDouble(data[DsnGlobal.Key_LocationY]) + 10f) * MilsToMms };
                    frame.EndPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_CornerX]) * MilsToMms, ((float)Convert.ToDouble(data[DsnGlobal.Key_CornerY]) + 10f) * MilsToMms };
                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        frame.StartPoint = RelativeTo(frame.StartPoint, owner);
                        frame.EndPoint = RelativeTo(frame.EndPoint, owner);
                        proj.Libs.Last().Datas.Add(frame);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(frame);
                    return proj;
                }
                // Adds a single wire from the location to the corner, always on the page.
                case 37:
                {
                    SchLineGraph busEntry = new SchLineGraph();
                    busEntry.PartType = DsnGlobal.Type_Wire;
                    busEntry.StartPoint = ReadLocation(data);
                    busEntry.EndPoint = ReadCorner(data);
                    busEntry.LineWidth = Convert.ToInt32(data[DsnGlobal.Key_LineWidth]);
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    busEntry.Color = ToColorString(color);
                    proj.Pages.Last().Parts.Add(busEntry);
                    return proj;
                }
                case 31:
                {
                    // Without custom size keys the page takes the size of its standard sheet.
                    int sheetStyle = data.TryGetValue(Key_SheetStyle, out value) ? Convert.ToInt32(value) : 0;
                    // Width and height are chosen separately, so a record with only a custom width
                    // still takes the standard height of its style.
                    proj.Pages.Last().PageSize.Width = data.TryGetValue(DsnGlobal.Key_CustomX, out value) ? (float)Convert.ToDouble(value) : SheetSizes[sheetStyle, 0];
                    proj.Pages.Last().PageSize.Height = data.TryGetValue(DsnGlobal.Key_CustomY, out value) ? (float)Convert.ToDouble(value) : SheetSizes[sheetStyle, 1];
                    return proj;
                }
                // Places text at the location raised by 10 in Y, with its own rotation flipped
                // like the others. Inside a part, only the anchor point is made relative and
                // transformed; the text rotation is not adjusted for the owner.
                case 4:
                case 25:
                case 32:
                case 33:
                {
                    if (IsHiddenRecord(data))
                    {
                        return proj;
                    }
                    SchTextGraph text = new SchTextGraph();
                    text.PartType = DsnGlobal.Type_Text;
                    if (data.TryGetValue(DsnGlobal.Key_Orientation, out value) && value.Length > 0)
                    {
                        text.Rotation = Convert.ToInt32(value) * 90;
                    }
                    text.Rotation = FlipRotation(text.Rotation);
                    text.Text = data[DsnGlobal.Key_Text];
                    text.StartPoint = new float[] { (float)Convert.ToDouble(data[DsnGlobal.Key_LocationX]) * MilsToMms, ((float)Convert.ToDouble(data[DsnGlobal.Key_LocationY]) + 10f) * MilsToMms };
                    color = int.Parse(data[DsnGlobal.Key_Color]);
                    text.Color = ToColorString(color);
                    if (PartOpen != 0)
                    {
                        if (IsOtherPart(proj, data))
                        {
                            return proj;
                        }
                        PartData owner = proj.Pages.Last().Parts.Last();
                        text.StartPoint = ToPartCoordinates(RelativeTo(text.StartPoint, owner), owner);
                        proj.Libs.Last().Datas.Add(text);
                        return proj;
                    }
                    proj.Pages.Last().Parts.Add(text);
                    return proj;
                }
                // Sets the reference of the last placed part, and only for the parameter whose
                // name equals Key_Designator. The last page item is cast to SchPartData, so any
                // other item type in that slot throws InvalidCastException.
                case 34:
                {
                    data.TryGetValue(DsnGlobal.Key_Name, out value);
                    if (value != DsnGlobal.Key_Designator)
                    {
                        return proj;
                    }
                    data.TryGetValue(DsnGlobal.Key_Text, out value);
                    SchPartData part = (SchPartData)proj.Pages.Last().Parts.Last();
                    part.Propertys.Reference = value;
                    part.Propertys.Part_Reference = value;
                    // The part's own symbol, which record 1 made or found; it need not be the last.
                    proj.Libs.Find(lib => lib.PartSource == part.Propertys.PartSource && lib.PackageName == part.Propertys.Package && lib.PartIndex == part.Propertys.PartIndex).PartPrefix = GetPrefix(value);
                    // The letter is added only when the package has more than two parts. PartIndex
                    // 1 gives A and 2 gives B, so U1 for part 2 becomes U1B.
                    if (PartCount <= 2)
                    {
                        return proj;
                    }
                    char partSuffix = (char)(65 + (part.Propertys.PartIndex - 1));
                    part.Propertys.Part_Reference += partSuffix.ToString();
                    return proj;
                }
                // Handles a parameter record. A designator replaces the part reference without any
                // suffix, a value parameter sets the part value, and a sheet number sets the page
                // number; any other name is ignored.
                case 41:
                {
                    string parameterText;
                    data.TryGetValue(DsnGlobal.Key_Name, out value);
                    data.TryGetValue(DsnGlobal.Key_Text, out parameterText);
                    if (value == DsnGlobal.Key_Designator)
                    {
                        ((SchPartData)proj.Pages.Last().Parts.Last()).Propertys.Part_Reference = parameterText;
                        return proj;
                    }
                    if (value == DsnGlobal.Str_ValueParameter)
                    {
                        ((SchPartData)proj.Pages.Last().Parts.Last()).Propertys.Value = parameterText;
                        return proj;
                    }
                    if (value != DsnGlobal.Str_SheetNumberParameter)
                    {
                        return proj;
                    }
                    // Text starting with a digit is parsed as a whole number, so "3" gives page 3.
                    // Any other text gives the number of pages so far, which includes this page.
                    if (char.IsDigit(parameterText[0]))
                    {
                        proj.Pages.Last().PageNumber = Convert.ToInt32(parameterText);
                        return proj;
                    }
                    proj.Pages.Last().PageNumber = proj.Pages.Count;
                    return proj;
                }
                // Closes the part opened by record 1 and clears both flags. For a mirrored part
                // the rotation is flipped back, so orientation 1, stored as 270 while the graphics
                // were read, becomes 90 again. Unmirrored parts keep the flipped value.
                case 44:
                {
                    PartOpen = 0;
                    PartSymbolExists = 0;
                    // This is the part record 1 placed, as long as no other page item was added
                    // after it.
                    PartData owner = proj.Pages.Last().Parts.Last();
                    if (owner.Mirror)
                    {
                        if (owner.Rotation == 90)
                        {
                            owner.Rotation = 270;
                        }
                        else if (owner.Rotation == 270)
                        {
                            owner.Rotation = 90;
                        }
                    }
                    return proj;
                }
                // Sets the footprint of the last placed part from the model name when the record
                // has one.
                case 45:
                    if (data.TryGetValue(DsnGlobal.Key_ModelName, out value))
                    {
                        ((SchPartData)proj.Pages.Last().Parts.Last()).Propertys.PCB_Footprint = value;
                    }
                    return proj;
                // These numbers reach the break below and print the unknown-record message, like
                // any number not listed.
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 35:
                case 36:
                case 38:
                case 40:
                case 42:
                case 43:
                    break;
                // These numbers are ignored without a message.
                case 9:
                case 30:
                case 39:
                case 46:
                case 47:
                case 48:
                    return proj;
            }

            Console.WriteLine(string.Format(DsnGlobal.Fmt_UnknownRecord, record));
            return proj;
        }

        /// <summary>
        /// Walks the stream as a series of blocks, each led by a 4-byte length word whose top byte
        /// marks the kind and whose low 24 bits give the size. The first block is a header whose
        /// Key_RECORD field gives the number of blocks that follow; without that field nothing is
        /// parsed. Text blocks are decoded as UTF-8 without their last byte and passed to
        /// ParseFiledata in order.
        /// </summary>
        static SchProject Filedata(SchProject proj, Byte[] outStreamBytes)//Filedata/WideStrings
        {
            UInt32 offset = 0;
            // The header's kind byte is masked off and not checked.
            UInt32 length = DsnGlobal.ReadLength(outStreamBytes, offset, 4);  length = length & 0x00FFFFFF; offset = offset + 4;
            var headerText = Encoding.UTF8.GetString(outStreamBytes, (int)offset, (int)length-1);
            offset += length;

            Dictionary<string, string> fields = GetDictionary(headerText);

            string recordCount;
            if (!fields.TryGetValue(DsnGlobal.Key_RECORD, out recordCount))
            {
                return proj;
            }

            // The count is converted again from the header text on every pass; a count that is not
            // a number throws FormatException.
            for (int i = 0; i < Convert.ToInt32(recordCount); i++)//WideStrings
            {
                length = DsnGlobal.ReadLength(outStreamBytes, offset, 4); offset += 4;
                // For example, a length word of 0x0100002A gives kind 1 and a size of 42 bytes.
                UInt32 blockKind = (length & 0xFF000000) >> 24;
                length = length & 0x00FFFFFF;

                // Blocks with a non-zero kind byte are not parsed; the offset skips their payload
                // so that the next length word is found.
                if (blockKind != 0)//Binary
                {
                    Console.WriteLine("Not Found At Offset" + offset.ToString());
                    offset += length & 0x00FFFFFF;
                }
                else
                {
                    // The offset moves past the block before parsing, so ParseFiledata receives
                    // the start of the next block.
                    string recordText = Encoding.UTF8.GetString(outStreamBytes, (int)offset, (int)length-1);
                    offset += length;
                    fields = GetDictionary(recordText);

                    proj = ParseFiledata(proj, fields, outStreamBytes, offset);
                }
                
            }
            return proj;
        }

        /// <summary>
        /// Loads one .SchPrj file into the project; any other extension returns the project
        /// unchanged. A new page named after the file, without its extension, is appended first, so
        /// every record from this file lands on it through Pages.Last().
        /// </summary>
        static public SchProject StreamMyProp(string filepath, SchProject inputProj)
        {
            string fileName = Path.GetFileNameWithoutExtension(filepath);

            if (filepath.EndsWith(".SchPrj", StringComparison.OrdinalIgnoreCase) == false)
            {
                return inputProj;
            }

            SchPageData page = new SchPageData
            {
                PageName = fileName
            };
            inputProj.Pages.Add(page);

            // load OLE compound file
            CompoundFile compoundFile = new CompoundFile(filepath);
            // The records are parsed from this copy of the stream, after the file is closed.
            var bytes = compoundFile.RootStorage.GetStream(DsnGlobal.Key_FileHeader).GetData();
            compoundFile.Close();

            if (filepath.EndsWith(".SchPrj", StringComparison.OrdinalIgnoreCase))
            {
                inputProj = Filedata(inputProj, bytes);
            }
            else if (filepath.EndsWith(".SchLib", StringComparison.OrdinalIgnoreCase))
            {
                inputProj = ParseFiledata(inputProj, bytes);
            }

            return inputProj;
        }

        /// <summary>
        /// Opens a .PcbLib or .PcbDoc compound file, collects the names of the root's direct child
        /// storages, looks up a "PcbData" stream in each one, and then closes the file.
        /// </summary>
        static public PcbData StreamDataProp(string filepath, PcbData pcbData)//PcbStream
        {
            if ((filepath.EndsWith(".PcbLib", StringComparison.OrdinalIgnoreCase) == false) && (filepath.EndsWith(".PcbDoc", StringComparison.OrdinalIgnoreCase) == false))
            {
                return pcbData;
            }

            List<string> subDirNames = new List<string>();

            // load OLE compound file (*.PcbLib)
            CompoundFile compoundFile = new CompoundFile(filepath);

            // Passing false to VisitEntries limits the walk to the root's direct children, and
            // only storages, not streams, are collected.
            compoundFile.RootStorage.VisitEntries(
                delegate (CFItem item)
                {
                    if (item.IsStorage == true)
                    {
                        subDirNames.Add(item.Name);
                    }
                }, false
                );

            foreach (string dirName in subDirNames)
            {
                if (compoundFile.RootStorage.TryGetStorage(dirName, out CFStorage pcbDir))
                {
                    pcbDir.TryGetStream("PcbData", out CFStream pcbStream);
                }
            }
            compoundFile.Close();
            return pcbData;
        }
    }
}
