/*
 * Adds no fields; only its type sets these parts apart.
 */
namespace DranoTro.Model
{
    public class SchJunctionGraph : PartData
    {
    }
}
