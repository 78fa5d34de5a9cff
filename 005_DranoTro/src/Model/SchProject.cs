/*
 * Root of a serialized schematic project: version, name, pages and part libraries; PropertyDict
 * stays in memory only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DranoTro.Model
{
	public class SchProject
	{
		public string Version = "1.0";
		public string ProjectName = string.Empty;
		public List<SchPageData> Pages = new List<SchPageData>();
		public List<SchPartLibData> Libs = new List<SchPartLibData>();
		//属性对应的名称
		[JsonIgnore]
		public Dictionary<uint, string> PropertyDict = new Dictionary<uint, string>();
	}
}
