/*
 * Adds picture type and picture content strings, both empty by default.
 */
namespace DranoTro.Model
{
	public class SchPicGraph : PartData
	{
		public string PicType= string.Empty;
		public string Pic = string.Empty;
	}
}
