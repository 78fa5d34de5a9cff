/*
 * Adds a net name; its DefaultValue attribute marks empty as default.
 */
using System.ComponentModel;

namespace DranoTro.Model
{
	public class SchLineGraph : PartData
	{
		[DefaultValue("")]
		public string NetName = string.Empty;
	}
}
