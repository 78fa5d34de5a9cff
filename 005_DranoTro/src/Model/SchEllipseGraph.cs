/*
 * Adds X and Y radius values to PartData.
 */
namespace DranoTro.Model
{
    public class SchEllipseGraph : PartData
    {
        public float RadiusX;
        public float RadiusY;
    }
}
