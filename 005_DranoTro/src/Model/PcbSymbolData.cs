/*
 * Holds a PCB symbol's identity, placement, child paths and pins. Bbox computes their combined
 * bounds on demand and is kept out of JSON, while BoundBox serializes the same box as Left, Top,
 * Right, Bottom.
 */
using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;

namespace DranoTro.Model
{
	public class PcbSymbolData
	{
		public string Name = string.Empty;
		public string Refdes = string.Empty;
		public string Value = string.Empty;
		public float Rot;
		public bool IsMirror;
		public float[] XY=new float[2];
		public List<PcbPathData> Children = new List<PcbPathData>();
		public List<PcbPinViaData> Pins = new List<PcbPinViaData>();

		[JsonIgnore]
		public SKRect Bbox
		{
			get
			{
				SKRect bbox = new SKRect();
				foreach (PcbPinViaData pin in Pins)
				{
					foreach (PcbPathData graph in pin.Graphs)
					{
						// Seeding from the first path keeps the default zero rectangle from
						// stretching the box to the origin.
						if (bbox.IsEmpty)
						{
							bbox = graph.Path.Bounds;
						}
						bbox.Union(graph.Path.Bounds);
					}
				}
				foreach (PcbPathData child in Children)
				{
					if (bbox.IsEmpty)
					{
						bbox = child.Path.Bounds;
					}
					bbox.Union(child.Path.Bounds);
				}
				return bbox;
			}
		}
		public float[] BoundBox
		{
			get
			{
				return new float[]{ Bbox.Left,Bbox.Top,Bbox.Right,Bbox.Bottom};
			}
		}
	}
}
