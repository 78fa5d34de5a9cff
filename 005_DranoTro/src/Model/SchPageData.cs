/*
 * Describes one schematic page: its name, index, number and parts. Bbox unions the non-empty path
 * bounds of every part, including each extra GraphPath a schematic part carries. BoundingBox turns
 * that box into an integer string for JSON, while Bbox, PageSize and GyroPros are not serialized.
 */
using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;

namespace DranoTro.Model
{
    public class SchPageData
    {
        public string PageName=string.Empty;
        [JsonIgnore]
        public string Name
        {
            get
            {
                return PageName;
            }
        }
        /// <summary>
        /// Place of the page in reading order, for sorting.
        /// </summary>
        public int PageIndex;
        public int PageNumber;
        public List<PartData> Parts = new List<PartData>();
        [JsonIgnore]
        public SKSize PageSize;       
        public string BoundingBox
        {
            get
            {
                // Each edge is truncated toward zero by the int cast, so 10.7 gives "10" and -3.5
                // gives "-3".
                return ((int)Bbox.Left).ToString() + "," + ((int)Bbox.Top).ToString() + "," + ((int)Bbox.Right).ToString() + "," + ((int)Bbox.Bottom).ToString();
            }
        }
        [JsonIgnore]
        public SKRect Bbox
        {
            get
            {
                SKRect bbox = new SKRect();
                foreach (PartData part in Parts)
                {
                    SKRect rect = part.Graph.Path.Bounds;
                    if (!rect.IsEmpty)
                    {
						if (bbox.IsEmpty)
						{
							bbox = part.Graph.Path.Bounds;
						}
						bbox.Union(part.Graph.Path.Bounds);
					}
                    // Through the PartData reference, Graph is the base member; the cast reaches
                    // SchPartData's own Graph list, whose paths are added too. Example: bounds
                    // (0,0,10,10) and (5,-5,20,8) give (0,-5,20,10).
                    SchPartData schPart = part as SchPartData;
                    if (schPart != null)
                    {
                        foreach (GraphPath path in schPart.Graph)
                        {
                            rect = path.Path.Bounds;
                            if (!rect.IsEmpty)
                            {
								if (bbox.IsEmpty)
								{
									bbox = path.Path.Bounds;
								}
								bbox.Union(path.Path.Bounds);
							}
                        }
                    }

                }
                return bbox;
            }
        }

        
        [JsonIgnore]
        public GyroProperty GyroPros = new GyroProperty();
    }
}
