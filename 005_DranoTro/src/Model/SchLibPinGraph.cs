/*
 * Adds pin type, name and number strings, each empty by default.
 */
namespace DranoTro.Model
{
    public class SchLibPinGraph : PartData
    {
        public string PinType = string.Empty;
        public string PinName = string.Empty;
        public string PinNum = string.Empty;
    }
}
