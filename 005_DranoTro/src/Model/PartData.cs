using Newtonsoft.Json;

namespace DranoTro.Model
{
    /// <summary>
    /// Base of every schematic shape and part. Its kind is saved under "Type", the key
    /// JsonPartDataConverter reads to pick the class to create.
    /// </summary>
    public class PartData
    {
        [JsonProperty("Type")]
        public string PartType;
        public float[] StartPoint;
        public float[] EndPoint;
        public int Rotation;
        public bool Mirror;
        public string LineStyle;
        public int LineWidth;
        public string FillStyle;
        public string HatchStyle;
        public string Color;

        /// <summary>
        /// The display path, rebuilt from the data and not saved.
        /// </summary>
        [JsonIgnore]
        public GraphPath Graph = new GraphPath();
    }
}
