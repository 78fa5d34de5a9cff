using DranoTro.Model;

namespace DranoTro
{
    /// <summary>
    /// Sizes, tags and tables the record readers share.
    /// </summary>
    public static partial class DsnGlobal
    {
        const uint SizeOf1 = 1;
        const uint SizeOf2 = 2;
        const uint SizeOf4 = 4;

        /// <summary>
        /// Record layouts, oldest first: each later style carries more fields, so readers compare
        /// with CompareTo.
        /// </summary>
        enum RecordStyle
        {
            style0,
            style1,
            style2,
            styleMax
        }

        /// <summary>
        /// Which program wrote the file header.
        /// </summary>
        enum BinaryArchitect
        {
            Orcad,
            Capture
        }

        /// <summary>
        /// Tag byte of a cached library record in the Document stream. T_PART is the tag that
        /// loadPartData reads, and the three after it are the tags of ParseSSchSymLibInst,
        /// ParseSSchSymLibInst_embedded and ParseSSchSymLibPart.
        /// </summary>
        enum PropDataType : byte
        {
            T_PART = 0x20,
            T_BOOL,
            T_STRING,
            T_DISPLAY_PROP,
            T_NETPIN,
            T_BUSPIN
        }

        /// <summary>
        /// Field names of an online-library shape string per shape tag, for GetBBox: the Nth
        /// '~'-separated field is stored under mappingNet[N], as a float where type[N] is 1. Field
        /// 0 is the tag, stored as "net"; where the entry names a "net", that shape kind replaces
        /// it. The fields sit where ShowLCSchSymbol's own table puts them.
        /// </summary>
        const string ShapeFieldTable = @"{
'R': { 'net': 'Rectangle', 'mappingNet': ['net', 'x', 'y', 'width', 'height'], 'type': [0, 1, 1, 1, 1] },
'E': { 'net': 'Solid', 'mappingNet': ['net', 'cx', 'cy', 'rx', 'ry'], 'type': [0, 1, 1, 1, 1] },
'L': { 'net': 'Line', 'mappingNet': ['net', 'startX', 'startY', 'endX', 'endY'], 'type': [0, 1, 1, 1, 1] },
'PG': { 'net': 'Polygon', 'mappingNet': ['net', 'pointList'], 'type': [0, 0] },
'PL': { 'net': 'Pin', 'mappingNet': ['net', 'pointList'], 'type': [0, 0] },
'PT': { 'net': 'Pth', 'mappingNet': ['net', 'text'], 'type': [0, 0] },
'P': { 'mappingNet': ['net'], 'type': [0] },
'T': { 'mappingNet': ['net'], 'type': [0] },
'A': { 'mappingNet': ['net'], 'type': [0] },
'SG': { 'mappingNet': ['net'], 'type': [0] },
'AL': { 'mappingNet': ['net'], 'type': [0] },
'PI': { 'mappingNet': ['net'], 'type': [0] },
'I': { 'mappingNet': ['net'], 'type': [0] }
}";

        /// <summary>
        /// Reads one item of a symbol vector (FindHelperGraph). The item's tag stands three bytes
        /// before currentIndex; each tag is read as ReadGraph reads it.
        /// </summary>
        private static uint FindHelperModel(byte[] bytes, uint currentIndex, SchProject project)
        {
            switch (bytes[currentIndex - 3])
            {
                case 0x28:
                    return FindBoxGraph(bytes, currentIndex, project);
                case 0x29:
                    return FindLineGraph(bytes, currentIndex, project);
                case 0x2a:
                    return FindSvgGraph(bytes, currentIndex, project);
                case 0x2b:
                    return FindEllipseGraph(bytes, currentIndex, project);
                case 0x2c:
                    return FindPolygonGraph(bytes, currentIndex, project);
                case 0x2d:
                    return FindPolygonGridGraph(bytes, currentIndex, project);
                case 0x2e:
                    return FindTextFrameGraph(bytes, currentIndex, project);
                case 0x2f:
                    return FindPicGraph(bytes, currentIndex, project);
                case 0x30:
                    return FindHelperGraph(bytes, currentIndex, project);
                case 0x57:
                    return ReadSvg(bytes, currentIndex, project);
                default:
                    // Any other item is passed over by its length, as ParseSSvgImage does.
                    return currentIndex + SizeOf4 + ReadLength(bytes, currentIndex, SizeOf4) + SizeOf4;
            }
        }
    }
}
