/*
 * Adds two radius values, one per axis, to PartData.
 */
namespace DranoTro.Model
{
    public class SchBoxGraph : PartData
    {
        public float RadiusX;
        public float RadiusY;
    }
}
