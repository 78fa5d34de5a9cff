namespace DranoTro.Model
{
    /// <summary>
    /// Properties of a placed part. ID and Value are fields because the parsers fill them as out
    /// arguments.
    /// </summary>
    public class PartPropertys
    {
        public string ID;
        public string Value;
        public string Reference;
        public string Part_Reference;
        public string Package;
        public string PartSource;
        public int PartIndex;
        public bool DispValue;
        public bool DispReference;
        /// <summary>
        /// Matches the PartLibId of the library symbol the part is drawn from.
        /// </summary>
        public string LibReference;
        public string PCB_Footprint;
    }
}
