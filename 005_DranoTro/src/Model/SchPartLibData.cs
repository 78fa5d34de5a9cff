using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;

namespace DranoTro.Model
{
	public class SchPartLibData
	{
		public string PackageName;
		[JsonIgnore]
		public string Name
		{
			get
			{
				return PackageName;
			}
		}
		/// <summary>
		/// The library's own id, which a placed part names as its Propertys.LibReference.
		/// </summary>
		public string PartLibId;
		public int PartIndex;
		public string Type = string.Empty;
		public string PartSource = string.Empty;
		public string DesignerName;
		public string PartPrefix;
		public string Value;
		/// <summary>
		/// Pin numbers should be visible.
		/// </summary>
		public bool PinNumberVisable;
		/// <summary>
		/// Pin names should be visible.
		/// </summary>
		public bool PinNameVisable;
		/// <summary>
		/// Part value should be visible.
		/// </summary>
		public bool ValueVisable;
		public List<PartData> Datas = new List<PartData>();
		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public float[] BoundingBox = new float[0];
		public string PCB_Footprint;

		[JsonIgnore]
		public SKRect Bbox
		{
			get
			{
				SKRect bbox = new SKRect();
				foreach (PartData part in Datas)
				{
					// LibraryPart entries are left out of the box.
					if (part.PartType == "LibraryPart")
					{
						continue;
					}
					SKRect rect = part.Graph.Path.Bounds;
					if (!rect.IsEmpty)
					{
						if (bbox.IsEmpty)
						{
							bbox = part.Graph.Path.Bounds;
						}
						bbox.Union(part.Graph.Path.Bounds);
					}
				}
				return bbox;
			}
		}

		/// <summary>
		/// Round-trips through JSON, so the lists and parts are new objects. The converter rebuilds
		/// the PartData subtypes, and JsonIgnore fields are not carried over.
		/// </summary>
		public SchPartLibData ShallowCopy()
		{
			SchPartLibData copy = JsonConvert.DeserializeObject<SchPartLibData>(JsonConvert.SerializeObject(this), new JsonPartDataConverter());
			// The copy and the source share this same BoundingBox array.
			copy.BoundingBox = this.BoundingBox;
			return copy;
		}
	}
}
