/*
 * Adds one text string to PartData, empty by default.
 */
namespace DranoTro.Model
{
	public class SchTextGraph : PartData
	{
		public string Text = string.Empty;
	}
}
