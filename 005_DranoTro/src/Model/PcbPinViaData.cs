using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;

namespace DranoTro.Model
{
    /// <summary>
    /// A footprint pin or a via: the pad definition it uses and, once GetPcbViewData has run, that
    /// pad's shapes placed at XY.
    /// </summary>
    public class PcbPinViaData
    {
        public string PinNum = string.Empty;
        public string PadName = string.Empty;
        public float Rot;
        public float[] XY = new float[2];
        public List<PcbPathData> Graphs = new List<PcbPathData>();

        [JsonIgnore]
        public SKRect Bbox
        {
            get
            {
                SKRect bbox = new SKRect();
                foreach (PcbPathData graph in Graphs)
                {
                    // Seeded from the first shape, as in PcbSymbolData.
                    if (bbox.IsEmpty)
                    {
                        bbox = graph.Path.Bounds;
                    }
                    bbox.Union(graph.Path.Bounds);
                }
                return bbox;
            }
        }
    }
}
