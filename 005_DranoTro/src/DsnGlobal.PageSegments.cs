/*
 * Reads one schematic page from a byte buffer and turns its records into page and part objects on
 * a SchProject. ParsingSegmentPage checks the page tag, reads the header, and appends a new
 * SchPageData to project.Pages. It then walks count-prefixed lists of wires, parts, pins, texts,
 * symbols, net labels, lines and ports, passing one cursor from reader to reader. Each segment
 * reader checks its own tag byte and returns the cursor unchanged on a mismatch; otherwise it adds
 * its object to project.Pages.Last(), so the page must be added before any segment is read.
 * ParsingSegmentLib fills display settings on the last library entry, and the four Get...String
 * helpers map small style codes to fixed names.
 */
using DranoTro.Model;
using System;
using System.Linq;
using System.Text;

namespace DranoTro
{
    public static partial class DsnGlobal
    {
        /// <summary>
        /// Reads one pin record tagged 0x17 starting at index and returns the cursor just past it;
        /// any other tag byte returns index unchanged, so the caller's loop does not advance. The
        /// record holds a header, a user-property list, value and source IDs looked up in
        /// project.PropertyDict, a length-prefixed string, placement fields, an orientation byte, a
        /// parameter list and one trailing item, after which 9 more bytes are skipped. The new part
        /// is appended to the last page before its fields are filled.
        /// </summary>
        static UInt32 ParsingSegmentPin(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] != 0x17) { return index; }

            // Step past the tag byte; every offset below is relative to the first byte after it.
            index++;

            // tmpBytes refers to the same array as bytes, since arrays are reference types, so
            // reads through either name see the same data.
            var tmpBytes = bytes;
            uint tmpIndex = index;
            // Outer block length; besides being printed, it is only used when FindStartEndByte
            // repositions the cursor after the user-property list.
            uint blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Pin长度" + blockLength);
            // Four bytes after the length are skipped, then 19 more; the pin header is 19 bytes
            // here where the text and symbol readers skip 10, so this count has to match the 0x17
            // layout.
            tmpIndex += 4;
            tmpIndex += 19;
            SchPartData newPart = new SchPartData();
            // A port is a placed part.
            newPart.PartType = "Port";
            // The part is attached to whatever page was added last, so ParsingSegmentPage must
            // have appended its page before calling this.
            var parts = project.Pages.Last().Parts;
            parts.Add(newPart);
            // Count of user properties; each entry is two 4-byte string IDs, so a count of 3 makes
            // the loop consume 24 bytes.
            uint userPropertyCount = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;
            for (int propertyIndex = 0; propertyIndex < userPropertyCount; propertyIndex++)
            {

                uint keyID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;

                uint valueID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;
                string value = string.Empty;
                string key = string.Empty;
                // An out argument is always assigned by the callee, so the string.Empty initial
                // values are overwritten by whatever the lookup yields, including on a miss.
                project.PropertyDict.TryGetValue(keyID, out key);
                project.PropertyDict.TryGetValue(valueID, out value);
                // Entries are added in file order with the key and value exactly as the lookups
                // returned them, including a repeated key or one whose lookup failed.
                newPart.UserPropertys.Add(key, value);

            }
            // The cursor is recomputed from the current position and the outer block length
            // instead of being advanced field by field.
            tmpIndex = FindStartEndByte(tmpBytes, tmpIndex, blockLength);

            // Skip four bytes, then read an inner block length and jump over that many bytes; the
            // same two-step prologue appears in every segment reader below.
            tmpIndex += 4;
            blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            tmpIndex += blockLength;
            // String ID of the part value; it is resolved only after the remaining fields are
            // read.
            uint partValueId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;

            // String ID of the part source, resolved immediately into partSource.
            uint partSourceId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            string partSource = string.Empty;
            project.PropertyDict.TryGetValue(partSourceId, out partSource);
            // Two-byte length followed by that many text bytes, decoded with Encoding.Default, so
            // non-ASCII text depends on the runtime's default encoding; one byte after the string
            // is skipped before the next field.
            UInt32 textLength = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;

            string refDesStr = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)textLength);

            tmpIndex += textLength;
            Console.WriteLine("RefDes：" + refDesStr);

            tmpIndex += 1;

            // Seven fields follow, one 4-byte value and six 2-byte values; only the last two
            // 2-byte values, locationX and locationY, are stored on the part.
            uint addLibrarySubIndex = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("AddLibrarySubIndex:" + addLibrarySubIndex);
            int coord_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_X:" + coord_x);
            int coord_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Y:" + coord_y);
            int stroke_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_X:" + stroke_x);
            int stroke_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_Y:" + stroke_y);
            int locationX = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Rotate:" + locationX);
            int locationY = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Mirr:" + locationY);
            byte coordsAttr = bytes[tmpIndex];//unknown use

            tmpIndex += 1;
            Console.WriteLine("Coords_Attr:" + coordsAttr);
            // Orientation byte: the low two bits give a quarter-turn count and bit 2 the mirror
            // flag, decoded further down.
            uint orientation = bytes[tmpIndex]; tmpIndex += 1;
            Console.WriteLine("Coords_Unknown2:" + orientation);

            // Two bytes between the orientation byte and the parameter count are skipped.
            tmpIndex += 2;

            // Passing a member as out writes the lookup result straight into Propertys.Value,
            // which the language only allows when Value is a field or variable, not a property.
            project.PropertyDict.TryGetValue(partValueId, out newPart.Propertys.Value);

            newPart.Propertys.PartIndex = 0;

            // Example: orientation 0x06 gives (6 & 3) * 90 = 180 degrees and, since 6 & 4 is 4,
            // Mirror is true; 0x03 gives 270 degrees, not mirrored. Bits above bit 2 are ignored.
            newPart.Rotation = ((int)orientation & 3) * 90;
            newPart.Mirror = (orientation & 4) == 4;
            newPart.StartPoint = new float[2] { locationX, locationY };
            // The decoded length-prefixed string is stored as the package.
            newPart.Propertys.Package = refDesStr;
            newPart.Propertys.PartSource = partSource;




            // Each parameter record is consumed by FindParameters, which returns the cursor after
            // it; a count of 0 leaves the cursor on the type byte.
            uint parameterCount = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int parameterIndex = 0; parameterIndex < parameterCount; parameterIndex++)
            {
                tmpIndex = FindParameters(tmpBytes, tmpIndex, project);

            }
            // DispValue is true only when two or more parameter records were present; zero or one
            // gives false.
            if (parameterCount > 1)
            {
                newPart.Propertys.DispValue = true;
            }
            else
            {
                newPart.Propertys.DispValue = false;
            }
            // One type byte follows the parameters; only 0x02 has a reader, and it is handed
            // tmpIndex - 1 so analysisTextColumn starts on the type byte itself. For 0x21, 0x22,
            // 0x23, 0x40, 0x4B and any unlisted value the cursor stays one byte past the type.
            byte itemType = tmpBytes[tmpIndex];

            tmpIndex += 1;
            switch (itemType)
            {
                case 0x02:
                    tmpIndex = analysisTextColumn(tmpBytes, tmpIndex - 1, project);
                    break;
                case 0x21:

                    break;
                case 0x22:
                    break;
                case 0x23:
                    break;
                case 0x40:
                    break;
                case 0x4B:
                    break;
            }


            // Nine trailing bytes close the pin record.
            tmpIndex += 9;
            return tmpIndex;

        }

        /// <summary>
        /// Reads a record tagged 0x25 with the same layout as the 0x26 reader: a 10-byte header
        /// skip, user properties, value and source IDs, a length-prefixed string, placement,
        /// orientation, parameters and one trailing item. It records the part with type "Sym".
        /// Unlike the pin reader, it fills the part's fields only after the trailing item and skips
        /// no closing bytes; the page loop adds 5 bytes after each call.
        /// </summary>
        static UInt32 ParsingSegmentText(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] != 0x25) { return index; }
            index++;

            var tmpBytes = bytes;
            uint tmpIndex = index;
            // Outer block length, passed later to FindStartEndByte.
            uint blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Sym长度" + blockLength);
            // Four bytes after the length and a 10-byte header are skipped before the
            // user-property count.
            tmpIndex += 4;
            tmpIndex += 10;
            var page = project.Pages.Last();
            SchPartData newPart = new SchPartData();
            // The part is appended to the page before it is filled, so an exception later in this
            // method leaves a partly filled part on the page.
            page.Parts.Add(newPart);
            newPart.PartType = "Sym";


            // Each user property is a pair of 4-byte string IDs resolved through
            // project.PropertyDict.
            uint userPropertyCount = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;
            for (int propertyIndex = 0; propertyIndex < userPropertyCount; propertyIndex++)
            {

                uint keyID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;

                uint valueID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;
                string value = string.Empty;
                string key = string.Empty;
                project.PropertyDict.TryGetValue(keyID, out key);
                project.PropertyDict.TryGetValue(valueID, out value);
                newPart.UserPropertys.Add(key, value);

            }
            // Reposition using the outer block length, then skip four bytes and the inner block
            // whose length is read next.
            tmpIndex = FindStartEndByte(tmpBytes, tmpIndex, blockLength);

            tmpIndex += 4;
            blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            tmpIndex += blockLength;

            // The value ID is kept until after the trailing item, where it is resolved into
            // Propertys.Value.
            uint partValueId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;

            uint partSourceId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            string partSource = string.Empty;
            project.PropertyDict.TryGetValue(partSourceId, out partSource);
            // Length-prefixed string followed by one skipped byte; it ends up in
            // Propertys.Package.
            UInt32 textLength = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;

            string refDesStr = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)textLength);

            tmpIndex += textLength;
            Console.WriteLine("RefDes：" + refDesStr);

            tmpIndex += 1;


            // One 4-byte and six 2-byte placement values; only locationX and locationY reach the
            // part, as its start point.
            uint addLibrarySubIndex = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("AddLibrarySubIndex:" + addLibrarySubIndex);
            int coord_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_X:" + coord_x);
            int coord_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Y:" + coord_y);
            int stroke_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_X:" + stroke_x);
            int stroke_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_Y:" + stroke_y);
            int locationX = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Rotate:" + locationX);
            int locationY = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Mirr:" + locationY);
            byte coordsAttr = bytes[tmpIndex];//unknown use

            tmpIndex += 1;
            Console.WriteLine("Coords_Attr:" + coordsAttr);
            // Orientation byte decoded below: the low two bits times 90 give the rotation, and bit
            // 2 gives the mirror flag.
            uint orientation = bytes[tmpIndex]; tmpIndex += 1;
            Console.WriteLine("Coords_Unknown2:" + orientation);

            // Two bytes are skipped before the parameter count.
            tmpIndex += 2;
            Console.WriteLine("Coords_Attr:" + coordsAttr);


            // Parameter records are consumed one at a time; a count of 0 leaves the cursor on the
            // type byte.
            uint parameterCount = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int parameterIndex = 0; parameterIndex < parameterCount; parameterIndex++)
            {
                tmpIndex = FindParameters(tmpBytes, tmpIndex, project);

            }


            // Only type 0x02 is parsed further, starting at the type byte; every other value just
            // advances one byte.
            byte itemType = tmpBytes[tmpIndex];

            tmpIndex += 1;
            switch (itemType)
            {
                case 0x02:
                    tmpIndex = analysisTextColumn(tmpBytes, tmpIndex - 1, project);
                    break;
                case 0x21:

                    break;
                case 0x22:
                    break;
                case 0x23:
                    break;
                case 0x40:
                    break;
                case 0x4B:
                    break;
            }

            // Written through out directly into the Value field, after all reads in the record
            // have completed.
            project.PropertyDict.TryGetValue(partValueId, out newPart.Propertys.Value);

            newPart.StartPoint = new float[2] { locationX, locationY };
            // Example: orientation 5 gives (5 & 3) * 90 = 90 degrees, and 5 & 4 is 4, so Mirror is
            // true.
            newPart.Rotation = ((int)orientation & 3) * 90;
            newPart.Mirror = (orientation & 4) == 4;
            newPart.Propertys.Package = refDesStr;
            newPart.Propertys.PartIndex = 0;
            newPart.Propertys.PartSource = partSource;

            // No trailing bytes are skipped here; ParsingSegmentPage adds 5 after each call.
            return tmpIndex;
        }

        /// <summary>
        /// Reads a record tagged 0x26 whose byte layout and resulting part match the 0x25 reader,
        /// including the "Sym" type, so a layout change affects both readers alike. A mismatched
        /// tag returns index unchanged.
        /// </summary>
        static UInt32 ParsingSegmentSym(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] != 0x26) { return index; }
            index++;

            var tmpBytes = bytes;
            uint tmpIndex = index;
            // Outer length; four bytes and a 10-byte header follow before the user properties.
            uint blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Sym长度" + blockLength);
            tmpIndex += 4;
            tmpIndex += 10;
            SchPartData newPart = new SchPartData();
            var parts = project.Pages.Last().Parts;
            parts.Add(newPart);
            newPart.PartType = "Sym";

            // Two-byte count of user-property pairs, 8 bytes per pair.
            uint userPropertyCount = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;
            for (int propertyIndex = 0; propertyIndex < userPropertyCount; propertyIndex++)
            {

                uint keyID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;

                uint valueID = ReadLength(tmpBytes, tmpIndex, 4);

                tmpIndex += 4;
                string value = string.Empty;
                string key = string.Empty;
                project.PropertyDict.TryGetValue(keyID, out key);
                project.PropertyDict.TryGetValue(valueID, out value);
                newPart.UserPropertys.Add(key, value);

            }
            // Repositions by the outer block length, then skips four bytes and a variable-length
            // inner block.
            tmpIndex = FindStartEndByte(tmpBytes, tmpIndex, blockLength);

            tmpIndex += 4;
            blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            tmpIndex += blockLength;
            // Two 4-byte string IDs follow: the part value, resolved at the end, and the part
            // source, resolved now.
            uint partValueId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;

            uint partSourceId = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            string partSource = string.Empty;
            project.PropertyDict.TryGetValue(partSourceId, out partSource);
            UInt32 textLength = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;

            // Decoded with Encoding.Default; a textLength of 0 gives an empty string, and the
            // cursor then only moves past the length and the following byte.
            string refDesStr = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)textLength);

            tmpIndex += textLength;
            Console.WriteLine("RefDes：" + refDesStr);

            tmpIndex += 1;


            // A 4-byte field and six 2-byte fields; the fifth and sixth 2-byte values become
            // StartPoint.
            uint addLibrarySubIndex = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("AddLibrarySubIndex:" + addLibrarySubIndex);
            int coord_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_X:" + coord_x);
            int coord_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Y:" + coord_y);
            int stroke_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_X:" + stroke_x);
            int stroke_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_Y:" + stroke_y);
            int locationX = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Rotate:" + locationX);
            int locationY = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Mirr:" + locationY);
            byte coordsAttr = bytes[tmpIndex];//unknown use

            tmpIndex += 1;
            Console.WriteLine("Coords_Attr:" + coordsAttr);
            // Orientation byte; its bits are split into rotation and mirror when the part is
            // filled.
            uint orientation = bytes[tmpIndex]; tmpIndex += 1;
            Console.WriteLine("Coords_Unknown2:" + orientation);

            // Skip two bytes, then read the parameter count.
            tmpIndex += 2;
            uint parameterCount = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int parameterIndex = 0; parameterIndex< parameterCount; parameterIndex++)
            {
                tmpIndex = FindParameters(tmpBytes, tmpIndex, project);
            }
            // Trailing item type; 0x02 is parsed from its own byte, and all other values are left
            // after a one-byte advance.
            byte itemType = tmpBytes[tmpIndex];

            tmpIndex += 1;
            switch (itemType)
            {
                case 0x02:
                    tmpIndex = analysisTextColumn(tmpBytes, tmpIndex - 1, project);
                    break;
                case 0x21:

                    break;
                case 0x22:
                    break;
                case 0x23:
                    break;
                case 0x40:
                    break;
                case 0x4B:
                    break;
            }


            // Fields are filled only after every read in the record, matching the 0x25 reader.
            project.PropertyDict.TryGetValue(partValueId, out newPart.Propertys.Value);

            newPart.StartPoint = new float[2] { locationX, locationY };
            // Example: orientation 0x04 gives (4 & 3) * 90 = 0 degrees, with Mirror true.
            newPart.Rotation = ((int)orientation & 3) * 90;
            newPart.Mirror = (orientation & 4) == 4;
            newPart.Propertys.Package = refDesStr;
            newPart.Propertys.PartIndex = 0;
            newPart.Propertys.PartSource = partSource;

            return tmpIndex;
        }

        /// <summary>
        /// Reads a net label record tagged 0x4D and adds a part of type "NetLabel" that carries
        /// only a start point. After the common prologue it skips 8 bytes and reads the label text,
        /// the placement fields and an attribute byte. It then reads a count of constraint records,
        /// one trailing item and three length-prefixed strings, each followed by one byte. A
        /// mismatched tag returns index unchanged.
        /// </summary>
        static UInt32 ParsingSegmentNetLabel(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] != 0x4D) { return index; }
            index++;
            var tmpBytes = bytes;
            uint tmpIndex = index;
            uint blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("继长度" + blockLength);
            tmpIndex += 4;
            // There is no header skip or user-property list here: the cursor goes straight from
            // the 4 skipped bytes to FindStartEndByte.
            tmpIndex = FindStartEndByte(tmpBytes, tmpIndex, blockLength);
            tmpIndex += 4;
            blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;

            tmpIndex += blockLength;
            // Eight bytes between the inner block and the label-text length are skipped.
            tmpIndex += 8;
            // The label text is decoded with Encoding.Default and printed, and one byte after it
            // is skipped.
            uint netLabelNameLength = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            string netLabelName = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)netLabelNameLength);
            tmpIndex += netLabelNameLength;
            Console.WriteLine("NetLabEL：" + netLabelName);
            tmpIndex += 1;

            // One 4-byte field and six 2-byte fields; the last two give the label's start point.
            uint addLibrarySubIndex = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("AddLibrarySubIndex:" + addLibrarySubIndex);
            int coord_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_X:" + coord_x);
            int coord_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Y:" + coord_y);
            int stroke_x = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_X:" + stroke_x);
            int stroke_y = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_Y:" + stroke_y);
            int locationX = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Rotate:" + locationX);
            int locationY = (int)ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Mirr:" + locationY);
            byte coordsAttr = bytes[tmpIndex];//unknown use

            tmpIndex += 1;
            Console.WriteLine("Coords_Attr:" + coordsAttr);

            // Three bytes after the attribute byte are skipped, where the part readers read one
            // orientation byte and skip two; no rotation or mirror is set for labels.
            tmpIndex += 3;

            // The part is created only after the placement fields are read, so an exception in an
            // earlier read adds nothing to the page.
            var page = project.Pages.Last();
            SchPartData newPart = new SchPartData();
            newPart.PartType = "NetLabel";
            newPart.StartPoint = new float[] { locationX, locationY };
            page.Parts.Add(newPart);

            //Netlabel 约束
            uint countRestriction = ReadLength(tmpBytes, tmpIndex, 2);

            tmpIndex += 2;

            // Each constraint record is read by FindParameters, which returns the cursor after it;
            // a count of 0 goes straight to the type byte.
            for (int RestrictionID = 0; RestrictionID < countRestriction; RestrictionID++)
            {
                tmpIndex = FindParameters(tmpBytes, tmpIndex, project);
            }
            // Trailing item type; only 0x02 triggers further parsing, starting back at the type
            // byte.
            byte itemType = tmpBytes[tmpIndex];
            

            tmpIndex += 1;
            switch (itemType)
            {
                case 0x02:
                    tmpIndex = analysisTextColumn(tmpBytes, tmpIndex - 1, project);
                    break;
                case 0x21:

                    break;
                case 0x22:
                    break;
                case 0x23:
                    break;
                case 0x40:
                    break;
                case 0x4B:
                    break;
            }

            // Three length-prefixed strings follow, each with one byte after it; for lengths 2, 0
            // and 3 the cursor moves (2+2+1) + (2+0+1) + (2+3+1) = 14 bytes.
            uint layerLength1 = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            string layer1 = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)layerLength1);
            tmpIndex += layerLength1;
            tmpIndex++;
            Console.WriteLine("层：" + layer1);
            uint layerLength2 = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            string layer2 = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)layerLength2);
            tmpIndex += layerLength2;
            tmpIndex++;
            Console.WriteLine("层2：" + layer2);

            uint layerLength3 = ReadLength(tmpBytes, tmpIndex, 2);
            tmpIndex += 2;
            string layer3 = Encoding.Default.GetString(tmpBytes, (int)tmpIndex, (int)layerLength3);
            tmpIndex += layerLength3;
            Console.WriteLine("层3：" + layer3);
            tmpIndex += 1;
            // The cursor ends right after the third string's trailing byte.
            return tmpIndex;
        }

        /// <summary>
        /// Reads a line record tagged 0x1D and adds a SchLineGraph of type "Line" to the last page.
        /// Unlike the part readers, its coordinates are four 4-byte values, and 8 bytes are skipped
        /// after them. A mismatched tag returns index unchanged.
        /// </summary>
        static UInt32 ParsingSegmentLine(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] != 0x1D) { return index; }
            index++;
            var tmpBytes = bytes;
            uint tmpIndex = index;
            uint blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Line长度" + blockLength);
            tmpIndex += 4;
            // Line 线段
            tmpIndex = FindStartEndByte(tmpBytes, tmpIndex, blockLength);
            // Skip four bytes, read the inner block length and jump over that block.
            tmpIndex += 4;
            blockLength = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            tmpIndex += blockLength;
            // A 4-byte attribute value precedes the coordinates; it is only printed.
            UInt32 lineAttr = ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Coords_Attr:" + lineAttr);
            // Each coordinate is cast from the unsigned value read to int; under C#'s default
            // unchecked conversion, a value above int.MaxValue becomes negative.
            int start_x = (int)ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Start_X:" + start_x);
            int start_y = (int)ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Start_Y:" + start_y);
            int end_x = (int)ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("End_X:" + end_x);
            int end_y = (int)ReadLength(tmpBytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("End_Y:" + end_y);



            // The line joins the last page's Parts list, the same list that holds parts, labels
            // and ports.
            var page = project.Pages.Last();
            var line = new SchLineGraph();
            line.PartType = "Line";
            line.StartPoint = new float[] { start_x, start_y };
            line.EndPoint = new float[] { end_x, end_y };
            page.Parts.Add(line);
            // Eight bytes close the line record.
            tmpIndex += 8;
            return tmpIndex;
        }
        /// <summary>
        /// Reads a port record and adds a part of type "port", lower case unlike the pin reader's
        /// "Port". The tag test accepts bytes 0x37 through 0x3E inclusive, plus 0x58: 0x3A passes
        /// the range check, 0x58 fails it but matches the second test, and 0x3F or 0x36 return
        /// index unchanged.
        /// </summary>
        static UInt32 ParsingSegmentPort(byte[] bytes, uint index, SchProject project)
        {
            if (bytes[index] > 0x3e || bytes[index] < 0x37)
            {
                if (bytes[index] != 0x58)
                {
                    return index;
                }
            }
            // Past the tag byte; bytes is read directly here, without an alias.
            index++;
            UInt32 tmpIndex = index;
            byte itemType;
            UInt32 blockLength = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("Port长度" + blockLength);
            tmpIndex += 4;
            // Common prologue: reposition by the outer length, skip four bytes and then the inner
            // block, then skip eight more bytes.
            tmpIndex = FindStartEndByte(bytes, tmpIndex, blockLength);

            tmpIndex += 4;
            blockLength = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            tmpIndex += blockLength;
            tmpIndex += 8;

            // Port name: a two-byte length, then text decoded with Encoding.Default, then one
            // skipped byte.
            UInt32 portNameLength = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            string portName = (Encoding.Default.GetString(bytes, (int)tmpIndex, (int)portNameLength));
            tmpIndex += portNameLength;
            Console.WriteLine("网口名：" + portName);
            tmpIndex++;

            // One 4-byte field and six 2-byte fields are read and printed; none of them is stored
            // on the part.
            UInt32 addLibrarySubIndex = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("AddLibrarySubIndex:" + addLibrarySubIndex);
            int coord_x = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_X:" + coord_x);
            int coord_y = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Y:" + coord_y);
            int stroke_x = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_X:" + stroke_x);
            int stroke_y = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Stroke_Y:" + stroke_y);
            int locationX = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Rotate:" + locationX);
            int locationY = (int)ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("Coord_Mirr:" + locationY);
            // Attribute byte, then three skipped bytes before the sub-record count.
            UInt32 coordsAttr = bytes[tmpIndex]; tmpIndex += 1;
            Console.WriteLine("Coords_Attr:" + coordsAttr);
            tmpIndex += 3;
            // Number of sub-records read by FindParameters below.
            UInt32 subCounts = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            // The part is added before its sub-records are read, so it stays on the page even if a
            // later read throws.
            var page = project.Pages.Last();
            SchPartData newPart = new SchPartData();
            newPart.PartType = "port";
            page.Parts.Add(newPart);

            for (int subID = 0; subID < subCounts; subID++)
            {
                tmpIndex = FindParameters(bytes, tmpIndex, project);
            }
            // Trailing item type, handled as in the other readers: 0x02 is parsed from its own
            // byte, and anything else leaves the cursor one byte further on.
            itemType = bytes[tmpIndex];

            tmpIndex += 1;

            switch (itemType)
            {
                case 0x02:
                    tmpIndex = analysisTextColumn(bytes, tmpIndex - 1, project);
                    break;
                case 0x21:

                    break;
                case 0x22:
                    break;
                case 0x23:
                    break;
                case 0x40:
                    break;
                case 0x4B:
                    break;
            }
            Console.WriteLine("PortEnd:" + tmpIndex.ToString());
            // The cursor is returned without skipping any closing bytes.
            return tmpIndex;
        }
        /// <summary>
        /// Reads one library header at index: four length-prefixed strings, each followed by one
        /// skipped byte, then a flags byte and one more skipped byte. It copies the third string to
        /// PartPrefix, the fourth to Value and two flag bits to the visibility settings of
        /// project.Libs.Last(). There is no tag check, so the caller must position index on the
        /// first length field.
        /// </summary>
        static UInt32 ParsingSegmentLib(byte[] bytes, uint index, SchProject project)
        {
            // The first string is only printed, and the second string below is handled the same
            // way.
            UInt32 textLength = ReadLength(bytes, index, 2);
            index += 2;
            string libName = Encoding.Default.GetString(bytes, (int)index, (int)textLength);
            index += textLength;
            index++;
            Console.WriteLine("LibName:" + libName);


            //元件 Viewlogic logic;  
            textLength = ReadLength(bytes, index, 2);
            index += 2;
            string Viewlogic = Encoding.Default.GetString(bytes, (int)index, (int)textLength);
            index += textLength;
            index++;
            Console.WriteLine("Viewlogic:" + Viewlogic);

            textLength = ReadLength(bytes, index, 2);
            index += 2;
            String deviceName = Encoding.Default.GetString(bytes, (int)index, (int)textLength);
            index += textLength;
            index++;
            Console.WriteLine("DeviceName:" + deviceName);

            // Fourth string; an empty one is replaced by "Unknown", and the cursor still advances
            // by the original textLength.
            textLength = ReadLength(bytes, index, 2);
            index += 2;
            string refType = Encoding.Default.GetString(bytes, (int)index, (int)textLength);
            Console.WriteLine("RefType:" + refType);
            if (refType.Length == 0)
            {
                refType = "Unknown";
            }
            index += textLength;
            index++;
            // Only the low three bits of the flags byte are kept. Example: 0x05 gives labelVisible
            // 1 and pinNumberVisible 1; 0x02 gives 0 for both, since neither test reads bit 1.
            uint libFlags = bytes[index++] & 7u;
            uint labelVisible = libFlags & 1;
            if (labelVisible == 1)
            {
                Console.WriteLine("器件标签可见");
            }
            // Bit 2, shifted down to 0 or 1.
            uint pinNumberVisible = (libFlags & 4) >> 2;
            if (pinNumberVisible == 0)
            {
                Console.WriteLine("器件引脚号不可见");
            }


            // One byte after the flags byte is skipped.
            index++;

            // LINQ's Last() throws on an empty sequence rather than returning null, so this check
            // only catches a null final entry; in that case the cursor is still returned past the
            // record.
            var lib = project.Libs.Last();
            if(lib==null)
            {
                return index;
            }
            lib.PartPrefix = deviceName;
            lib.Value = refType;
            // Bit 2 drives PinNumberVisable and bit 0 drives PinNameVisable.
            lib.PinNumberVisable = pinNumberVisible == 1;
            lib.PinNameVisable = labelVisible == 1;

            return index;



        }

        /// <summary>
        /// Parses one page buffer from offset 0 into a new SchPageData appended to project.Pages.
        /// It then reads eight count-prefixed record lists in a fixed order: wires, parts, pins,
        /// texts, symbols, net labels, lines, ports. It returns the same project it was given, also
        /// when the first byte is not 0x0A, in which case no page is added.
        /// </summary>
        static SchProject ParsingSegmentPage(SchProject project, byte[] bytes)
        {
            UInt32 index = 0;
            // The tag must be at offset 0; a buffer starting with any other byte adds no page.
            if (bytes[0] != 0x0A) { return project; }
            index++;
            UInt32 tmpIndex = index;
            UInt32 blockLength = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;

            // Prints the block length next to the actual buffer size; the two are not compared.
            Console.WriteLine("PageLength=" + blockLength+" ArraySize="+bytes.Length);
            tmpIndex += 4;


            // Same prologue as the segment readers: reposition by the outer length, skip four
            // bytes, then skip the inner block.
            tmpIndex = FindStartEndByte(bytes, tmpIndex, blockLength);
            tmpIndex += 4;

            blockLength = ReadLength(bytes, tmpIndex, 4);


            tmpIndex += 4;
            tmpIndex += blockLength;
            UInt32 textLength = ReadLength(bytes, tmpIndex, 2);


            tmpIndex += 2;


            // Page name: a two-byte length, then Encoding.Default text; the one byte after it is
            // skipped once the page is registered.
            string pageName = Encoding.Default.GetString(bytes, (int)tmpIndex, (int)textLength);


            Console.WriteLine("页名" + pageName);
            var newPage = new SchPageData();
            newPage.PageName = pageName;
            // Pages are numbered in the order their streams are read.
            newPage.PageIndex = project.Pages.Count;
            // Appending here, before any records are read, lets every segment reader reach this
            // page through project.Pages.Last().
            project.Pages.Add(newPage);
            tmpIndex += textLength;
            tmpIndex++;

            textLength = ReadLength(bytes, tmpIndex, 2);

            tmpIndex += 2;

            // The border name is decoded and skipped together with its trailing byte.
            string strBorderName = Encoding.Default.GetString(bytes, (int)tmpIndex, (int)textLength);

            tmpIndex += textLength + 1;

            // 图框坐标区域

            long dragFrameX = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameX " + dragFrameX);
            long dragFrameY = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameY " + dragFrameY);


            //结构大小字段备份
            tmpIndex += 4;           //Structure Size backup
            tmpIndex += 4;           //Structure Size backup
            tmpIndex += 4;           //Structure Size backup
            tmpIndex += 4;           //Structure Size backup



            //图框尺寸
            UInt32 dragFrameWidth = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameWidth " + dragFrameWidth);
            UInt32 dragFrameHeight = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameHeight " + dragFrameHeight);
            // Only the frame width and height are kept on the page, converted to float; the other
            // header values are printed or skipped.
            newPage.PageSize.Width=(float)dragFrameWidth;
            newPage.PageSize.Height = (float)dragFrameHeight;

            //图框中心的坐标
            UInt32 dragFrameCenterX = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameCenterX " + dragFrameCenterX);
            // Two bytes after the frame centre X value are skipped.
            tmpIndex += 2;

            //格线
            UInt32 GridColX = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("格线X " + GridColX);
            UInt32 GridColY = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            Console.WriteLine("格线Y " + GridColY);
            // Two bytes after the grid values are skipped.
            tmpIndex += 2;


            // 主标题颜色
            UInt32 titleMainColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("titleMainColor " + titleMainColor);

            uint REDToAllegro = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("RedTo " + REDToAllegro);
            // 48 bytes are skipped between this value and the frame centre Y value; the offsets of
            // all later header fields depend on this count.
            tmpIndex += 48;
            UInt32 dragFrameCenterY = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("dragFrameCenterY " + dragFrameCenterY);
            // Four bytes are skipped before the next colour value.
            tmpIndex += 4;
            // 标题颜色
            UInt32 titleColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("titleColor " + titleColor);
            uint Green_Allegro = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("GreenTo " + Green_Allegro);
            // Four more bytes are skipped.
            tmpIndex += 4;
            UInt32 linkColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("linkColor " + linkColor);
            UInt32 linkAreaColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("linkAreaColor " + linkAreaColor);
            UInt32 hideLinkLogoColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("hideLinkLogoColor " + hideLinkLogoColor);
            UInt32 otherText = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("otherTextColor " + otherText);
            UInt32 BlueTo = ReadLength(bytes, tmpIndex, 4); tmpIndex += 4;
            Console.WriteLine("BlueTo " + BlueTo);

            // 绘图区域颜色
            UInt32 partBackColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("partBackColor " + partBackColor);
            uint FlagColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("FlagColor " + FlagColor);
            UInt32 BorderColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("BorderColor " + BorderColor);
            UInt32 TextColor = ReadLength(bytes, tmpIndex, 4);
            tmpIndex += 4;
            Console.WriteLine("TextColor " + TextColor);

            // textLength is reused here as a record count, not a string length; each record is
            // consumed by analysisSHLColumn.
            textLength = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int PropertyID = 0; PropertyID < textLength; PropertyID++)
            {
                tmpIndex = analysisSHLColumn(bytes, tmpIndex, project);
            }

            // Part-type records are skipped with skipPropertyWithIndex, which returns the cursor
            // after each one.
            UInt32 partTypeCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int PartTypeID = 0; PartTypeID < partTypeCount; PartTypeID++)
            {
                tmpIndex = skipPropertyWithIndex(bytes, tmpIndex);
            }

            // Type-value records are skipped with skipPropertyValue.
            UInt32 typeValueCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int TypeValueID = 0; TypeValueID < typeValueCount; TypeValueID++)
            {
                tmpIndex = skipPropertyValue(bytes, tmpIndex);
            }

            // Each property-type entry is a length-prefixed string, one byte and four more bytes,
            // so a 5-character name takes 2 + 5 + 1 + 4 = 12 bytes.
            UInt32 propertyTypeCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int PropertyTypeID = 0; PropertyTypeID < propertyTypeCount; PropertyTypeID++)
            {
                textLength = ReadLength(bytes, tmpIndex, 2);
                tmpIndex += 2;
                string propertyType = Encoding.Default.GetString(bytes, (int)tmpIndex, (int)textLength);
                Console.WriteLine("PropertyType:" + propertyType);
                tmpIndex += textLength;
                tmpIndex++;
                tmpIndex += 4;
            }

            // Wire records, each read by ReadWire.
            UInt32 wireCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int wireIndex = 0; wireIndex < wireCount; wireIndex++)
            {
                tmpIndex = ReadWire(bytes, tmpIndex, project);
            }

            // Part records, each read by ReadPart.
            UInt32 partCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int partIndex = 0; partIndex < partCount; partIndex++)
            {
                tmpIndex = ReadPart(bytes, tmpIndex, project);
            }

            // Pin records; since ParsingSegmentPin returns the cursor unchanged on an unexpected
            // tag, one bad tag makes every remaining iteration stop at the same offset.
            UInt32 pinCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int PinID = 0; PinID < pinCount; PinID++)
            {
                tmpIndex = ParsingSegmentPin(bytes, tmpIndex, project);
            }

            // Text records: five bytes are added after each call on top of what ParsingSegmentText
            // consumed, including when its tag check failed.
            UInt32 textCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int TextID = 0; TextID < textCount; TextID++)
            {
                tmpIndex = ParsingSegmentText(bytes, tmpIndex, project);
                tmpIndex += 5;
            }

            // Symbol records follow the same pattern, with five extra bytes per record.
            UInt32 symCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int SymID = 0; SymID < symCount; SymID++)
            {
                tmpIndex = ParsingSegmentSym(bytes, tmpIndex, project);
                tmpIndex += 5;
            }

            // Net label records; the reader leaves the cursor after the third trailing string.
            UInt32 netLabelCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int NetLabelID = 0; NetLabelID < netLabelCount; NetLabelID++)
            {
                tmpIndex = ParsingSegmentNetLabel(bytes, tmpIndex, project);
            }

            UInt32 lineCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int LineID = 0; LineID < lineCount; LineID++)
            {
                tmpIndex = ParsingSegmentLine(bytes, tmpIndex, project);
            }

            // Port records come last; nothing after them is read, so any bytes left in the buffer
            // are ignored.
            UInt32 portCount = ReadLength(bytes, tmpIndex, 2);
            tmpIndex += 2;
            for (int PortID = 0; PortID < portCount; PortID++)
            {
                tmpIndex = ParsingSegmentPort(bytes, tmpIndex, project);
            }


            return project;

        }

        /// <summary>
        /// Maps a fill-style code to its name: 0 gives FNONE, 1 FCLR and 2 FSHADOW; any other code,
        /// such as 7, keeps the initial FNONE.
        /// </summary>
        public static string GetFillStyleString(uint style)
        {
            string str = "FNONE";
            switch (style)
            {
                case 0:
                    str = "FNONE";
                    break;
                case 1:
                    str = "FCLR";
                    break;
                case 2:
                    str = "FSHADOW";
                    break;
                default:
                    break;
            }

            return str;
        }
        /// <summary>
        /// Maps hatch codes 0 to 5 to fixed names; code 6 or higher returns NO_HATCH.
        /// </summary>
        public static string GetHatchStyleString(uint style)
        {
            string str = "NO_HATCH";
            switch (style)
            {
                case 0:
                    str = "NO_HATCH";
                    break;
                case 1:
                    str = "MH_MHATCH4_0_15";
                    break;
                case 2:
                    str = "MP_MESH4_S15";
                    break;
                case 3:
                    str = "MP_MOUNT_S15";
                    break;
                case 4:
                    str = "MP_MESH4_2_S15";
                    break;
                case 5:
                    str = "MP_SMSTAR_S15";
                    break;
                default:
                    break;
            }

            return str;
        }
        /// <summary>
        /// Maps line-style codes 0 to 5 to names; the default branch sets S_SOLID explicitly, the
        /// same value the variable started with.
        /// </summary>
        public static string GetLineStyleString(uint style)
        {
            string str = "S_SOLID";
            switch (style)
            {
                case 0:
                    str = "S_SOLID";
                    break;
                case 1:
                    str = "S_DASH";
                    break;
                case 2:
                    str = "S_DASHDOT";
                    break;
                case 3:
                    str = "S_DOT";
                    break;
                case 4:
                    str = "S_SMALLDASH";
                    break;
                case 5:
                    str = "S_CUSTOM";
                    break;

                default:
                    str = "S_SOLID";
                    break;
            }

            return str;
        }
        /// <summary>
        /// Maps width codes 0 to 3 to SW_0, SW_SMALL, SW_MEDIUM and SW_LARGE; any other value
        /// returns SW_0.
        /// </summary>
        public static string GetLineWidthString(uint width)
        {
            string str = "SW_0";
            switch (width)
            {
                case 0:
                    str = "SW_0";
                    break;
                case 1:
                    str = "SW_SMALL";
                    break;
                case 2:
                    str = "SW_MEDIUM";
                    break;
                case 3:
                    str = "SW_LARGE";
                    break;
                default:
                    break;
            }

            return str;
        }

    }


}
