/*
 * Reads sections of a binary schematic project into a SchProject and converts pin type codes to
 * and from text. loadHeaderData, loadSchData and loadData each walk their own byte array with a
 * uint cursor, pos. The record readers they call take pos and return the position after what they
 * consumed, and the caller carries on from there. Strings use a 2-byte length, then that many
 * bytes, then one more skipped byte. Tagged records start with a type byte, and a reader given the
 * wrong byte returns pos unchanged. getGblPropData adds library entries to schProject.Libs,
 * loadBusEntry replicates bus libraries, and loadPartData then picks one of these entries and
 * numbers its pins, so libraries read earlier shape how later parts are applied.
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
        /// Maps a numeric pin type code to its text form; codes 0 to 7 each have a case. Any other
        /// code keeps the initial value, and that value is also the one returned for code 4, so
        /// code 9 gives the same text as code 4.
        /// </summary>
        static public string GetPinTypeString(uint type)
        {
            // Starts with the case 4 value so that codes outside 0 to 7 fall back to it.
            string strType = h.bw(1117977029);
            switch (type)
            {
                case 0:
                    strType = h.bw(1117973942);
                    break;
                case 1:
                    strType = h.bw(1117973946);
                    break;
                case 2:
                    strType = h.bw(1117973910);
                    break;
                case 3:
                    strType = h.bw(1117973913);
                    break;
                case 4:
                    strType = h.bw(1117977029);
                    break;
                case 5:
                    strType = h.bw(1117974005);
                    break;
                case 6:
                    strType = h.bw(1117973988);
                    break;
                case 7:
                    strType = h.bw(1117973970);
                    break;
            }
            return strType;
        }

        /// <summary>
        /// Reverse of GetPinTypeString. It compares the first comma-separated field against the
        /// same eight h.bw arguments and returns the matching code. Text matching none of them
        /// returns 0, the same as the case 0 text.
        /// </summary>
        static public uint GetDsnPinType(string strType)
        {
            // Only the first field is used, so "a,b" is matched as "a". Text without a comma
            // yields a single field that is the whole text.
            string[] pinTypes = strType.Split(',');
            uint type = 0;
            string pinType = pinTypes[0];
            if (pinType == h.bw(1117973942))      type = 0;
            else if (pinType == h.bw(1117973946)) type = 1;
            else if (pinType == h.bw(1117973910)) type = 2;
            else if (pinType == h.bw(1117973913)) type = 3;
            else if (pinType == h.bw(1117977029)) type = 4;
            else if (pinType == h.bw(1117974005)) type = 5;
            else if (pinType == h.bw(1117973988)) type = 6;
            else if (pinType == h.bw(1117973970)) type = 7;
            return type;
        }

        /// <summary>
        /// Parses the fixed-layout header block into schProject and returns the same instance. Most
        /// fields are read only to be printed and to move pos forward. The only values stored are
        /// the property names, which go into PropertyDict keyed by their index. The layout read
        /// depends on a mode chosen from the first 32 bytes.
        /// </summary>
        static private SchProject loadHeaderData(SchProject schProject, byte[] bytes)
        {
            // pos is set to 0 both here and again below, so the header is always read from the
            // first byte of the array.
            uint pos = 0;
            BinaryArchitect mode = BinaryArchitect.Orcad;
            pos = 0;
            // The first 32 bytes are decoded as text. Encoding.Default depends on the runtime
            // (UTF-8 on .NET Core, the system ANSI code page on .NET Framework).
            string headerText = Encoding.Default.GetString(bytes, (int)pos, 32); pos += 32;
            Console.WriteLine(h.bw(1117973958) + headerText);
            // A header starting with this prefix switches the mode to Capture. Every other header
            // stays in Orcad mode, which reads one extra trailing string at the end of this
            // method.
            if (headerText.StartsWith(h.bw(1117973810)))
            {
                mode = BinaryArchitect.Capture;
            }
            uint nameLen, propNameLen;
            string propName;
            long locX, locY;
            uint nLines, lineLen, nStrLen, nPages;
            string modName,  libName, pcbName;
            // Each read uses a width of 2 or 4 bytes, and pos then moves forward by that same
            // width. A single wrong width would shift every later field.
            uint majVersion = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117973782) + majVersion.ToString());
            uint minVersion = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117973762) + minVersion.ToString());
            locX = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973886) + locX.ToString());
            locY = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973868) + locY.ToString());
            // Four bytes after the second coordinate are skipped without being read.
            pos += 4;
            //page string list
            nLines = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117973850) + nLines.ToString());
            // The loop runs nLines - 1 times, one fewer than the count read. Each pass skips 28
            // bytes and then decodes a fixed 32-byte name, so each pass consumes 60 bytes.
            for (int nCnt = 0; nCnt < nLines - 1; nCnt++)
            {
                pos += 28;
                modName = Encoding.Default.GetString(bytes, (int)pos, 32); pos += 32;
                Console.WriteLine(h.bw(1117974199) + modName);
            }
            //PSTChars string list
            nPages = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117974201) + nPages.ToString());
            // Reads nPages 2-byte values that are printed only; 3 pages consume 6 bytes. After the
            // loop, 8 more bytes are skipped.
            for(int k = 0; k < nPages; k++)
            {
                lineLen = ReadLength(bytes, pos, 2); pos += 2;
                Console.WriteLine(h.bw(1117974186) + lineLen.ToString());
            }
            pos += 8;
            //8 string list
            for (int n = 0; n < 8; n++)
            {
                // Each of the eight strings is length-prefixed. The extra byte after it is skipped
                // by pos++, so a 5-byte string consumes 2 + 5 + 1 = 8 bytes.
                nStrLen = ReadLength(bytes, pos, 2); pos += 2;
                modName = Encoding.Default.GetString(bytes, (int)pos, (int)nStrLen); pos += nStrLen;
                Console.WriteLine(h.bw(1117974170) + modName);
                pos++;
            }

            // Reads a second coordinate pair, then a run of fixed-width values separated by fixed
            // skips. The values are printed and never stored.
            locX = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973886) + locX.ToString());
            locY = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973868) + locY.ToString());
            // The skip widths here (16, 2, 2, 48, 4, 4) must match the format exactly, or the
            // property count below would be read from the wrong place.
            pos+=16;
            var unknown1 = ReadLength(bytes, pos, 4);pos+=4;    //actually 4bytes.
            Console.WriteLine(h.bw(1117973123) + unknown1.ToString());
            var unknown2 = ReadLength(bytes, pos, 4);pos+=4;    //4 bytes.
            Console.WriteLine(h.bw(1117974153) + unknown2.ToString());
            var unknown3 = ReadLength(bytes, pos, 4); pos += 4;    //4 bytes.
            Console.WriteLine(h.bw(1117974267) + unknown3.ToString());
            pos += 2;
            var unknown4 = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117973202) + unknown4.ToString());
            var unknown5 = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117973195) + unknown5.ToString());
            pos+=2;
            var unknown6 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973030) + unknown6.ToString());
            var unknown7 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973023) + unknown7.ToString());
            pos+=48;
            var unknown8 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973002) + unknown8.ToString());
            pos += 4;
            var unknown9 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973092) + unknown9.ToString());
            var unknown10 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973081) + unknown10.ToString());
            pos += 4;
            var unknown11 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973429) + unknown11.ToString());
            var unknown12 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973420) + unknown12.ToString());
            var unknown13 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973404) + unknown13.ToString());
            var unknown14 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973493) + unknown14.ToString());
            var unknown15 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973472) + unknown15.ToString());
            var unknown16 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973464) + unknown16.ToString());
            var unknown17 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973298) + unknown17.ToString());
            var unknown18 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973271) + unknown18.ToString());
            var unknown19 = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117973262) + unknown19.ToString());

            //props nums
            nLines = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117974251) + nLines.ToString());
            // Property names are read as length-prefixed strings and added to PropertyDict with
            // keys 0, 1, 2 and so on, in file order. The count is a 4-byte value, unlike most
            // other counts here.
            for (uint n = 0; n < nLines; n++)
            {
                // Unlike the count above it, each name length is 2 bytes, followed by the name and
                // one skipped byte.
                propNameLen = ReadLength(bytes, pos, 2); pos += 2;
                propName = Encoding.Default.GetString(bytes, (int)pos, (int)propNameLen); pos += propNameLen;
                Console.WriteLine(h.bw(1117974234) + n.ToString(h.bw(1117972773)) + h.bw(1117974220) + propName);
                pos++;
                schProject.PropertyDict.Add(n, propName);
            }
            // Each library entry holds two length-prefixed strings: a module name, then a library
            // name. Both are printed and neither is stored.
            var nLibraries = ReadLength(bytes, pos, 2); pos += 2;
            Console.WriteLine(h.bw(1117974066) + nLibraries.ToString());
            for (int n = 0; n < nLibraries; n++)
            {
                nameLen = ReadLength(bytes, pos, 2);pos+=2;
                modName = Encoding.Default.GetString(bytes, (int)pos, (int)nameLen);pos+=nameLen;
                Console.WriteLine(h.bw(1117974063) + n.ToString(h.bw(1117972773)) + h.bw(1117974220) + modName);
                pos++;
                nameLen = ReadLength(bytes, pos, 2);pos+=2;
                libName = Encoding.Default.GetString(bytes, (int)pos, (int)nameLen);pos+=nameLen;
                Console.WriteLine(h.bw(1117974034) + n.ToString(h.bw(1117972773)) + h.bw(1117974220) + libName);
                pos++;
            }
            // Only Orcad mode has this tail: 8 skipped bytes, then a length-prefixed string. In
            // Capture mode the method ends right after the library list.
            if (mode == BinaryArchitect.Orcad)
            {
                pos += 8;
                nStrLen = ReadLength(bytes, pos, 2); pos += 2;
                pcbName = Encoding.Default.GetString(bytes, (int)pos, (int)nStrLen); pos += nStrLen;
                Console.WriteLine(h.bw(1117974019) + pcbName);
                pos++;
            }
            return schProject;
        }
        /// <summary>
        /// Reads a record tagged with byte 6: a skipped block, then a title, a second name, a
        /// 2-byte page type, and zero, one or two more strings depending on that type. The values
        /// are printed only and schProject is not changed. Returns pos unchanged if the tag byte is
        /// not 6.
        /// </summary>
        static private uint loadPage(byte[] bytes,uint pos,SchProject schProject)
        {
            if (bytes[pos] != 6)
            {
                return pos;
            }
            pos++;
            // This length is not used to skip the record. It is passed to FindStartEndByte, which
            // returns the position from which reading resumes.
            var dataLen = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117974142) + dataLen.ToString());
            pos += 4;
            pos = FindStartEndByte(bytes, pos, dataLen);
            pos += 4;
            // After 4 more skipped bytes, a 4-byte length gives a block that is skipped whole. A
            // length of 10 moves pos forward 14 bytes in total.
            var len = ReadLength(bytes, pos, 4); pos += 4;
            pos += len;

            len = ReadLength(bytes, pos, 2);pos+=2;
            string title = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117974099) + title);
            pos++;

            len = ReadLength(bytes, pos, 2); pos += 2;
            string compName = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
            pos++;
            Console.WriteLine(h.bw(1117974083) + compName);

            // The page type decides how many extra strings follow. Type 1 has one, type 2 has two,
            // and any other value has none, so pos is returned right after the 2-byte type.
            uint pageType = ReadLength(bytes, pos, 2);
            pos += 2;
            Console.WriteLine(h.bw(1117974449) + pageType.ToString());
            if (pageType == 1)
            {
                len = ReadLength(bytes, pos, 2); pos += 2;
                string revision = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
                Console.WriteLine(h.bw(1117974447) + revision);
                pos++;
            }
            else if (pageType == 2)
            {
                len = ReadLength(bytes, pos, 2); pos += 2;
                string revision = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
                Console.WriteLine(h.bw(1117974447) + revision);
                pos++;

                len = ReadLength(bytes, pos, 2); pos += 2;
                string checker = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
                Console.WriteLine(h.bw(1117974429) + checker);
                pos++;
            }
            return pos;
        }
        /// <summary>
        /// Parses the schematic section in four groups read in a fixed order: instances, page
        /// ports, global properties and module properties. Each group is a 2-byte count of named
        /// entries. Each entry is a length-prefixed name and a 2-byte count of tagged items. Each
        /// item is a length-prefixed tag, 10 skipped bytes, and a record whose reader depends on
        /// the group and on its type byte.
        /// </summary>
        static private SchProject loadSchData(SchProject schProject, byte[] bytes)
        {
            uint pos = 0;
            // The first two bytes are skipped; the instance count starts at offset 2.
            pos += 2;
            var nInstances = ReadLength(bytes, pos, 2);
            pos += 2;
            uint len;
            for (int i = 0; i < nInstances; i++)
            {
                len = ReadLength(bytes, pos, 2);pos+=2;
                var instanceName = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
                Console.WriteLine(h.bw(1117974410)+instanceName);
                pos++;

                len = ReadLength(bytes, pos, 2); pos += 2;
                for(int j = 0; j < len; j++)
                {
                    var len2 = ReadLength(bytes, pos, 2);pos+=2;
                    var tag = Encoding.Default.GetString(bytes, (int)pos, (int)len2);pos+=len2;
                    Console.WriteLine(h.bw(1117974503) + tag);
                    pos++;

                    // After the tag string, 10 bytes are skipped to reach the type byte of the
                    // item's record. The type byte is only peeked here; each reader consumes it
                    // itself.
                    pos+=10;
                    var propDataType = bytes[pos];
                    // Instance items use PropDataType values to pick a reader. Each reader checks
                    // its own tag byte and returns pos unchanged when the byte does not match.
                    switch(propDataType)
                    {
                        case (byte)PropDataType.T_PART:
                            pos = loadPartData(bytes, pos, schProject);
                            break;
                        case (byte)PropDataType.T_BOOL:
                            pos = ParseSSchSymLibInst(bytes, pos, schProject);
                            break;
                        case (byte)PropDataType.T_STRING:
                            pos = ParseSSchSymLibInst_embedded(bytes, pos, schProject);
                            break;
                        case (byte)PropDataType.T_DISPLAY_PROP:
                            pos = ParseSSchSymLibPart(bytes, pos, schProject);
                            break;
                        case (byte)PropDataType.T_NETPIN:
                        case (byte)PropDataType.T_BUSPIN:
                        case (byte)PropDataType.T_STRING | 0x80:
                        // Every other type byte is skipped generically: the type byte, a 4-byte
                        // length, that many bytes, then 4 more. A length of 12 advances pos by 1 +
                        // 4 + 12 + 4 = 21.
                        default:
                            pos++;
                            len2 = ReadLength(bytes, pos, 4);pos+=4;
                            pos+=len2;
                            pos+=4;
                            break;
                    }
                }
            }
            // Page ports use the same entry layout as instances, but the item switch uses literal
            // type bytes.
            var nPagePorts = ReadLength(bytes, pos, 2); pos += 2;
            for (int i = 0; i < nPagePorts; i++)
            {
                len = ReadLength(bytes, pos, 2); pos += 2;
                var portName = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
                pos++;
                Console.WriteLine(h.bw(1117974410) + portName);
                len = ReadLength(bytes, pos, 2); pos += 2;
                for(int j = 0; j < len; j++)
                {
                    var len2 = ReadLength(bytes, pos, 2); pos += 2;
                    var tag = Encoding.Default.GetString(bytes, (int)pos, (int)len2);pos+=len2;
                    Console.WriteLine(h.bw(1117974503) + tag);
                    pos++;

                    pos+=10;
                    var propDataType = bytes[pos];
                    // 0x21, 0x22 and 0x4B are skipped like the generic case above, and 0x18 goes
                    // to ParseSchSymLib. A type byte matching no case leaves pos on that byte.
                    switch(propDataType)
                    {
                        case 0x21:
                        case 0x22:
                        case 0x4B:
                            pos++;
                            len2 = ReadLength(bytes, pos, 4);pos+=4;
                            pos+=len2;
                            pos+=4;
                            break;
                        case 0x18:
                            pos = ParseSchSymLib(bytes, pos, schProject);
                            break;
                        case (byte)PropDataType.T_PART:
                            pos = loadPartData(bytes, pos, schProject);
                            break;
                    }
                }
            }
            // Items under a global property are read with loadPage after the 10-byte skip, so only
            // records tagged 6 are consumed.
            var nGblProps = ReadLength(bytes, pos, 2);pos+=2;
            for (int i = 0; i < nGblProps; i++)
            {
                len = ReadLength(bytes, pos, 2);pos+=2;
                var gblPropName = Encoding.Default.GetString(bytes, (int)pos,(int)len);pos+=len;
                pos++;
                Console.WriteLine(h.bw(1117974410) + gblPropName);
                len = ReadLength(bytes, pos, 2);pos+=2;
                for (int j = 0; j < len; j++)
                {
                    var len2 = ReadLength(bytes, pos, 2);pos+=2;
                    var tag = Encoding.Default.GetString(bytes, (int)pos, (int)len2);pos+=len2;
                    Console.WriteLine(h.bw(1117974503) + tag);
                    pos++;

                    pos+=10;
                    pos = loadPage(bytes, pos, schProject);
                }
            }
            // Module property items skip 8 and then 2 bytes, the same 10 as the other groups, and
            // are read as bus entries tagged 0x1f.
            var nModuleProps = ReadLength(bytes, pos, 2);pos+=2;
            for (int i = 0; i < nModuleProps; i++)
            {
                len = ReadLength(bytes, pos, 2);pos+=2;
                var modulePropName = Encoding.Default.GetString(bytes, (int)pos,(int)len);pos+=len;
                pos++;
                Console.WriteLine(h.bw(1117974410) + modulePropName);
                len = ReadLength(bytes, pos, 2);pos+=2;
                for (int j = 0; j < len; j++)
                {
                    var len2 = ReadLength(bytes, pos, 2);pos+=2;
                    var tag = Encoding.Default.GetString(bytes, (int)pos, (int)len2);pos+=len2;
                    Console.WriteLine(h.bw(1117974503) + tag);
                    pos++;

                    pos+=8;
                    pos += 2;
                    pos = loadBusEntry(bytes, pos, schProject);
                }
            }
            return schProject;
        }
        /// <summary>
        /// Reads a part library record tagged 0x18 into a new SchPartLibData that is added to
        /// schProject.Libs. It stores a package name, a bounding box from the stored width and
        /// height, and the pins and items parsed by the helper readers. Each call adds one more
        /// library, in file order, with PartIndex 0.
        /// </summary>
        static private uint getGblPropData(byte[] bytes, uint pos, SchProject schProject)
        {
            // Any other tag byte returns pos unchanged, so no library is added.
            if (bytes[pos] != 0x18) { return pos; }
            pos++;
            var len = ReadLength(bytes, pos, 4);
            pos += 4;
            Console.WriteLine(h.bw(1117974486) + len.ToString());
            pos += 4;
            // Same record prefix as the other tagged readers: length, 4 skipped bytes,
            // FindStartEndByte, 4 more, then a length-prefixed block that is skipped.
            pos = FindStartEndByte(bytes, pos, len);
            pos += 4;
            len = ReadLength(bytes, pos, 4);
            pos += 4;
            pos += len;
            len = ReadLength(bytes, pos, 2);
            pos += 2;

            var packagePartName = Encoding.Default.GetString(bytes, (int)pos, (int)len);
            pos += len;
            pos++;
            Console.WriteLine(h.bw(1117974920) + packagePartName);
            // A new library entry is created for every record. PackageName is the record's name
            // with every occurrence of the h.bw(1117975884) string removed, and PartLibId keeps
            // the full name.
            SchPartLibData libData = null;
            if (libData == null)
            {
                libData = new SchPartLibData();
                libData.PackageName = packagePartName.Replace(h.bw(1117975884), string.Empty);
                libData.PartLibId = packagePartName;
                libData.PartIndex = 0;
                libData.Type = h.bw(1117976802);
                schProject.Libs.Add(libData);
            }
            // The logic string is printed only. The 4 skipped bytes after it come before the
            // embedded item count.
            len = ReadLength(bytes, pos, 2);
            pos += 2;
            var logic = Encoding.Default.GetString(bytes, (int)pos, (int)len);
            pos += len;
            Console.WriteLine(h.bw(1117974327) + logic);
            pos++;

            // Each embedded item is parsed by ParseSEmbeddedItemStruct, which returns the position
            // after it.
            pos += 4;
            var nEmbeddedItems = ReadLength(bytes, pos, 2);
            pos += 2;
            for (int n = 0; n < nEmbeddedItems; n++)
            {
                pos = ParseSEmbeddedItemStruct(bytes, pos, schProject);
            }
            pos += 4;
            // Width and height are 2-byte values. The box starts at the origin, so width 40 and
            // height 60 give {0, 0, 40, 60}.
            var width = ReadLength(bytes, pos, 2);
            pos += 2;
            var height = ReadLength(bytes, pos, 2);
            pos += 2;
            Console.WriteLine(h.bw(1117974306) + width.ToString());
            Console.WriteLine(h.bw(1117974301) + height.ToString());
            libData.BoundingBox = new float[] { 0f, 0f, width, height };
            var nLines = ReadLength(bytes, pos, 2);
            pos += 2;
            // A zero byte in place of a pin consumes one byte but still counts toward nLines. So 3
            // entries of which one is 0x00 call ParseSPartPin twice.
            for (int n = 0; n < nLines; n++)
            {
                if (bytes[pos] == 0x00){pos+=1;continue;  }
                pos = ParseSPartPin(bytes, pos, schProject);
            }

            // The count is reused for base item instances. The segment library that follows has no
            // count before it and is parsed last.
            nLines = ReadLength(bytes, pos, 2);
            pos += 2;
            for (int n = 0; n < nLines; n++)
            {
                pos = ParseSSchBaseItemDataInst(bytes, pos, schProject);
            }
            pos = ParsingSegmentLib(bytes, pos, schProject);
            return pos;
        }
        /// <summary>
        /// Reads a part record tagged 0x20. It picks a library from schProject.Libs by the part
        /// number found in the part suffix, sets that library's PackageName and PartIndex, and
        /// fills its empty pin numbers in order. loadBusEntry passes newName; when the part name
        /// equals it, PackageName is left as it was.
        /// </summary>
        static private uint loadPartData(byte[] bytes, uint pos, SchProject schProject, string newName = null)
        {
            // Any other tag byte returns pos unchanged, so nothing is read or changed.
            if (bytes[pos] != 0x20)
            {
                return pos;
            }
            pos++;
            var nDataLen = ReadLength(bytes, pos, 4);pos+=4;
            Console.WriteLine(h.bw(1117974391) + nDataLen.ToString());
            pos+=4;
            pos = FindStartEndByte(bytes, pos, nDataLen);
            pos += 4;
            uint len = ReadLength(bytes, pos, 4);
            pos+=4;
            pos += len;
            // The first string after the record prefix is the part suffix, which sets the part
            // number below.
            len = ReadLength(bytes, pos, 2);pos+=2;
            string partSuffix = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
            pos++;
            Console.WriteLine(h.bw(1117974352) + partSuffix);

            // A suffix "-3" gives partNum 2, since numbered suffixes are 1-based. A letter suffix
            // sums each letter's offset from 'A', so "C" gives 2 and "AB" gives 0 + 1 = 1. An
            // empty suffix gives 0.
            int partNum = 0;
            if (partSuffix.Length > 0)
            {
                if (partSuffix.ElementAt(0) == '-')
                {
                    // Convert.ToInt32 throws a FormatException if anything after the dash is not a
                    // number.
                    partNum = Convert.ToInt32(partSuffix.Remove(0, 1)) - 1;
                }
                else
                {
                    foreach (var c in partSuffix.ToCharArray())
                    {
                        partNum += c - 'A';
                    }
                }
            }
            // The schematic part name has every h.bw(1117975884) occurrence removed, and that same
            // string is used as the Type filter for candidate libraries.
            len = ReadLength(bytes, pos, 2); pos += 2;
            var schematicPartName = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
            pos++;
            Console.WriteLine(h.bw(1117972860) + schematicPartName);
            var partName = schematicPartName.Replace(h.bw(1117975884), string.Empty);
            // typeLibs is a deferred LINQ query, so Count(), foreach and ElementAtOrDefault each
            // filter Libs again. Adding libraries between those calls would change the result.
            var typeLibs = from k in schProject.Libs where k.Type == h.bw(1117975884) select k;
            SchPartLibData libData = null;
            // With several candidates, the match is the library whose PartIndex equals partNum. If
            // none matches, the partNum-th candidate in list order is used, which is null when
            // partNum is out of range. With candidates at PartIndex 0, 1 and 2, suffix "-2"
            // selects the one at 1.
            if (typeLibs.Count() > 1)
            {
                foreach (var lib in typeLibs)
                {
                    if (lib.PartIndex == partNum)
                    {
                        libData = lib;
                        break;
                    }
                }
                if (libData == null)
                {
                    libData = typeLibs.ElementAtOrDefault(partNum);
                }
            }
            else
            {
                // Null when no library has this type; its pins are then read and not numbered.
                libData = typeLibs.ElementAtOrDefault(0);
            }
            if (libData != null)
            {
                // The suffix is cut from the end of the part name, so "ABC-2" with suffix "-2"
                // becomes "ABC". This assumes the name ends with the suffix, since Remove only
                // counts characters.
                if (partName != newName)
                {
                    libData.PackageName = partName.Remove(partName.Length - partSuffix.Length, partSuffix.Length);
                }
                libData.PartIndex = partNum;
            }
            // A 2-byte count of pin entries follows. Each entry is a 2-byte length, then, unless
            // the length is 65535, the pin number string, one skipped byte and one flag byte.
            len = ReadLength(bytes, pos, 2);pos+=2;
            int pinNumLen;
            for(int n = 0; n < len; n++)
            {
                pinNumLen = (int)ReadLength(bytes, pos, 2);pos+=2;
                // A length of 65535 marks an entry with no pin number; only its 2 length bytes are
                // consumed.
                if(pinNumLen != -1 && pinNumLen != UInt16.MaxValue)
                {
                    var pinNum = Encoding.Default.GetString(bytes, (int)pos, pinNumLen); pos += (uint)pinNumLen;
                    pos++;
                    Console.WriteLine(h.bw(1117974337) + pinNum);
                    // The flag byte is consumed and masked with 127 to clear its high bit.
                    var pinFlags = bytes[pos++];
                    pinFlags &= 127;
                    if (pinFlags != 127)
                    {
                        pinFlags.ToString();
                    }
                    // Each pin number goes to the first pin graph in the library's Datas whose
                    // PartType matches and whose PinNum is still empty. Pins are therefore
                    // numbered in record order, and a later part using the same library continues
                    // from the first pin left unfilled.
                    for (int i = 0; libData != null && i < libData.Datas.Count; i++)
                    {
                        var pin = libData.Datas[i] as SchLibPinGraph;
                        if (pin != null)
                        {
                            if (pin.PartType == h.bw(1117977083) && pin.PinNum == string.Empty)
                            {
                                pin.PinNum = pinNum;
                                break;
                            }
                        }
                    }
                }
            }
            return pos;
        }
        /// <summary>
        /// Reads a bus entry record tagged 0x1f: a record prefix, five length-prefixed strings, and
        /// a 2-byte part count. It first adds copies of the bus library until there are as many as
        /// that count, then reads that many part records with the first string passed as newName.
        /// </summary>
        static private uint loadBusEntry(byte[] bytes, uint pos, SchProject schProject)
        {
            if (bytes[pos] != 0x1f)
            {
                return pos;
            }
            pos++;
            var nDataLen = ReadLength(bytes, pos, 4); pos += 4;
            Console.WriteLine(h.bw(1117970608) + nDataLen.ToString());
            pos += 4;
            pos = FindStartEndByte(bytes, pos, nDataLen);
            pos += 4;
            var len = ReadLength(bytes, pos, 4);
            pos += 4;
            pos += len;


            // The first string, sBusEntry, is passed to loadPartData so that parts with this exact
            // name keep their library's PackageName.
            len = ReadLength(bytes, pos, 2);pos+=2;
            string sBusEntry = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117970582) + sBusEntry);
            pos++;
            var nDummyLen = ReadLength(bytes, pos, 2);pos+=2;
            var dummy = Encoding.Default.GetString(bytes, (int)pos, (int)nDummyLen);pos+=nDummyLen;
            Console.WriteLine(h.bw(1117974503) + dummy);
            pos++;
            len = ReadLength(bytes, pos, 2);pos+=2;
            var logicName = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117972860) + logicName);
            pos++;
            len = ReadLength(bytes, pos, 2);pos+=2;
            var busName = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117970573) + busName);
            pos++;
            len = ReadLength(bytes, pos, 2);pos+=2;
            var memberName = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117970682) + memberName);
            pos++;
            // cnt sets both how many bus libraries must exist and how many part records follow.
            var cnt = ReadLength(bytes, pos, 2);            pos += 2;
            // Bus libraries are the entries whose Type equals the h.bw(1117977619) string. The
            // list is rebuilt after each copy so that its Count grows.
            var busLibs = schProject.Libs.Where(k => k.Type == h.bw(1117977619)).ToList();
            // If no bus library exists, nothing is copied. With one bus library and cnt 3, two
            // copies are added with PartIndex 1 and 2, one for each part number.
            while (busLibs != null && busLibs.Count > 0 && busLibs.Count < cnt)
            {
                // ShallowCopy duplicates the first bus library. The copy's PartIndex is set to the
                // count before it is added, giving each copy the next index.
                var libCopy = busLibs[0].ShallowCopy();
                libCopy.PartIndex = 0;
                if (busLibs.Count != 0)
                {
                    libCopy.PartIndex = busLibs.Count;
                }
                schProject.Libs.Add(libCopy);
                busLibs = schProject.Libs.Where(k => k.Type == h.bw(1117977619)).ToList();
            }
            // Each part record is read in turn. A record whose tag byte is not 0x20 leaves pos
            // unchanged, so the remaining passes read the same position.
            for (int n = 0; n < cnt; n++)
            {
                pos = loadPartData(bytes, pos, schProject, sBusEntry);
            }
            return pos;
        }
        /// <summary>
        /// Reads a record tagged 6 with the same title, name and page-type layout as loadPage. It
        /// then reads a 2-byte count of global property records, each passed to getGblPropData,
        /// which adds one part library per record. Returns pos unchanged if the tag byte differs.
        /// </summary>
        static private uint loadPower(byte[] bytes, uint pos, SchProject schProject)
        {
            if (bytes[pos] != 0x06)
            {
                return pos;
            }
            pos++;
            var nDataLen = ReadLength(bytes, pos, 4);            pos += 4;
            // A declared length larger than the whole array is replaced by the bytes left after
            // pos, less 5. For a 100-byte array with pos at 1, the length becomes 94.
            if (nDataLen > bytes.Length) nDataLen = (uint)(bytes.Length - pos - 1 - 4);
            Console.WriteLine(h.bw(1117970646) + nDataLen.ToString());
            pos += 4;
            pos = FindStartEndByte(bytes, pos, nDataLen);
            pos += 4;
            uint len = ReadLength(bytes, pos, 4);
            pos += 4;
            pos += len;
            len = ReadLength(bytes, pos, 2);pos+=2;
            var name = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            Console.WriteLine(h.bw(1117974099) + name);
            pos++;

            len = ReadLength(bytes, pos, 2);pos+=2;
            var label = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
            pos++;
            // As in loadPage, type 1 is followed by one string, type 2 by two, and any other value
            // by none.
            uint pageType = ReadLength(bytes, pos, 2);
            pos += 2;
            Console.WriteLine(h.bw(1117974449) + pageType.ToString());
            if (pageType == 1)
            {
                len = ReadLength(bytes, pos, 2);
                pos += 2;
                var revision = Encoding.Default.GetString(bytes, (int)pos, (int)len);pos+=len;
                Console.WriteLine(h.bw(1117974447) + revision);
                pos++;
            }
            else if (pageType == 2)
            {
                len = ReadLength(bytes, pos, 2); pos += 2;
                var revision = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
                Console.WriteLine(h.bw(1117974447) + revision);
                pos++;

                len = ReadLength(bytes, pos, 2); pos += 2;
                var checker = Encoding.Default.GetString(bytes, (int)pos, (int)len); pos += len;
                Console.WriteLine(h.bw(1117974429) + checker);
                pos++;
            }
            // These records come after the strings and are read in order, each starting where the
            // previous one ended.
            var nGblProps = ReadLength(bytes, pos, 2);
            pos += 2;
            for (int n = 0; n < nGblProps; n++)
            {
                pos = getGblPropData(bytes, pos, schProject);
            }
            return pos;
        }
        /// <summary>
        /// Walks the data stream from offset 0. A 2-byte count gives the number of records read
        /// with loadPower, whose library records fill schProject.Libs, and one bus entry is read
        /// after them. Returns the same schProject.
        /// </summary>
        static private SchProject loadData(SchProject schProject, byte[] bytes)
        {
            uint pos = 0;
            // A count of 0 skips straight to the bus entry at offset 2.
            var nPageNum = ReadLength(bytes, pos , 2); pos+=2;
            for(int n = 0; n < nPageNum; n++)
            {
                pos = loadPower(bytes, pos, schProject);
            }

            // Exactly one bus entry is read after the power records. If its tag byte is not 0x1f,
            // nothing more is read.
            pos = loadBusEntry(bytes, pos, schProject);
            return schProject;
        }
    }
}
