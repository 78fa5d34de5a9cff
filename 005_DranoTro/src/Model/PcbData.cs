using Newtonsoft.Json;
using RTree;
using System.Collections.Generic;

namespace DranoTro.Model
{
    /// <summary>
    /// A board or footprint library: its layers, pad definitions, footprints and vias. The two
    /// trees index the footprints and vias by their bounding boxes and are not saved.
    /// </summary>
    public class PcbData
    {
        public List<PcbLayer> Layers = new List<PcbLayer>();
        public List<PcbPaddefData> Paddefs = new List<PcbPaddefData>();
        public List<PcbSymbolData> Symbols = new List<PcbSymbolData>();
        public List<PcbPinViaData> Vias = new List<PcbPinViaData>();

        [JsonIgnore]
        public RTree<PcbSymbolData> SymbolsTree = new RTree<PcbSymbolData>();

        [JsonIgnore]
        public RTree<PcbPinViaData> ViasTree = new RTree<PcbPinViaData>();
    }

    public class PcbLayer
    {
        public string Name;
        public int ShowNo;
        public string Color;
    }

    /// <summary>
    /// A pad definition shared by name: its shapes and the solder mask, paste and drill sizes
    /// (width, height), each null when the pad has none.
    /// </summary>
    public class PcbPaddefData
    {
        public string PadName;
        public float[] DSold;
        public float[] DPast;
        public float[] Drill;
        public List<PcbPathData> Graphs = new List<PcbPathData>();
    }
}
