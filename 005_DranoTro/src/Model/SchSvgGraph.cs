/*
 * Adds one SVG string to PartData, empty by default.
 */
namespace DranoTro.Model
{
	public class SchSvgGraph : PartData
	{
		public string Svg = string.Empty;
	}
}
