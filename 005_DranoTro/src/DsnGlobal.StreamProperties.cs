/*
 * Reads a compound storage file through OpenMcdf into a SchProject, passing the same project
 * through each loader so results build up: the root "Document" and "FileHeader" streams first,
 * then library streams under "Storage", then page streams under "SchDoc". After loading, pages are
 * sorted by PageIndex and GetAfterStreamProperties rewrites the coordinates. Library geometry is
 * moved to be centred on each library's bounding box, and page geometry is mirrored vertically
 * against the page height. The second overload loads only the page stream named by PageName.
 * GetPagesViewData is a separate later step that builds net data and prunes unused libraries.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using OpenMcdf;
using DranoTro.Model;

namespace DranoTro
{
	public static partial class DsnGlobal
	{ 
		/// <summary>
		/// Full load. Page streams are taken from the third level below SchDoc, and each one found
		/// is handed to ParsingSegmentPage in visit order.
		/// </summary>
		public static SchProject StreamProperties(string FilePath)
		{
			SchProject schProject = new SchProject ();
			List<string> storageNames = new List<string>(); 

			CompoundFile file = new CompoundFile(FilePath); 
            // The visitor appends to the shared storageNames list; that list is cleared before it
            // is reused for SchDoc, so Storage names are not parsed as pages.
            Action<CFItem> visitor = (item) => storageNames.Add(item.Name);
			schProject.ProjectName = Path.GetFileName(FilePath);

			CFStream documentStream = file.RootStorage.GetStream("Document");
			if (documentStream != null) {
				byte[] content = documentStream.GetData();
				schProject = loadSchData(schProject, content);
				Console.WriteLine (content);
			}

			CFStream fileHeader = file.RootStorage.GetStream("FileHeader");
			if (fileHeader != null) {
				byte[] content = fileHeader.GetData();
				schProject = loadHeaderData(schProject, content);
				Console.WriteLine (schProject);
			}

			CFStorage libStorage = file.RootStorage.GetStorage ("Storage");
			libStorage.VisitEntries(visitor, false);
			foreach(string name in storageNames) {
				// Entries whose names contain "PART" are skipped. TryGetStream yields null for
				// entries that are sub-storages, so only plain streams reach loadData.
				if (!name.Contains ("PART")) {
					CFStream stream;
					libStorage.TryGetStream(name, out stream);
					if (stream != null) {
						byte[] contents = stream.GetData ();
						schProject = loadData(schProject, contents);
					}
				}
			}

			CFStorage schdoc = file.RootStorage.GetStorage ("SchDoc");
			storageNames.Clear();
			schdoc.VisitEntries(visitor, false);

			// Walks SchDoc/name/subname/childname. At the deepest level, entries that are storages
			// are ignored and only streams are parsed.
			foreach(string name in storageNames) { 
				List<string> subNames = new List<string>();
				CFStorage storage =	schdoc.GetStorage (name);
				storage.VisitEntries(item => subNames.Add(item.Name), false);
				foreach (string subname in subNames) { 
					List<string> childNames = new List<string>();
					CFStorage subStorage;
					schdoc.GetStorage(name).TryGetStorage (subname, out subStorage);
					if (subStorage != null) {				
						subStorage.VisitEntries(item => childNames.Add(item.Name), false);
						foreach (string childname in childNames) {
							CFStorage nodeStorage;
							schdoc.GetStorage(name).GetStorage(subname).TryGetStorage(childname, out nodeStorage);
							if (nodeStorage == null) {
								Console.WriteLine(childname);
								CFStream nodeStream;
								schdoc.GetStorage(name).GetStorage(subname).TryGetStream(childname, out nodeStream);
								if (nodeStream != null) {
									byte[] contents = nodeStream.GetData ();
									schProject = ParsingSegmentPage(schProject, contents);
								}
							}
						}
					}
				}
			}
			file.Close();
			// The subtraction comparer orders pages by ascending PageIndex. List.Sort is not
			// stable, so pages with equal indexes may come out in any order.
			schProject.Pages.Sort(delegate(SchPageData x,SchPageData y ){ return x.PageIndex - y.PageIndex ;} );

			return GetAfterStreamProperties(schProject);
		}

		/// <summary>
		/// Same Document, FileHeader and Storage steps as the full load. From SchDoc, however, it
		/// reads only the stream named PageName inside each top-level entry's "Data" storage.
		/// </summary>
		public static SchProject StreamProperties(string FilePath,string PageName)
		{
			SchProject schProject = new SchProject ();
			List<string> storageNames = new List<string>(); 

			CompoundFile file = new CompoundFile(FilePath); 
			Action<CFItem> visitor = (item) => storageNames.Add(item.Name);
			schProject.ProjectName = Path.GetFileName(FilePath);

			Console.WriteLine("1-----Document----- 1");
			CFStream documentStream = file.RootStorage.GetStream("Document");

			if (documentStream != null) {
				byte[] content = documentStream.GetData();
				schProject = loadSchData(schProject, content);
				Console.WriteLine (content);
			}
			Console.WriteLine("2-----FileHeader----- 2");
			CFStream fileHeader = file.RootStorage.GetStream("FileHeader");
			if (fileHeader != null) {
				byte[] content = fileHeader.GetData();
				schProject = loadHeaderData(schProject, content);
				Console.WriteLine (schProject);
			}
			Console.WriteLine("3-----Storage-----3");
			CFStorage libStorage = file.RootStorage.GetStorage ("Storage");
			libStorage.VisitEntries(visitor, false);
			foreach(string name in storageNames) {
				if (!name.Contains ("PART")) {
					CFStream stream;
					libStorage.TryGetStream(name, out stream);
					if (stream != null) {
						byte[] contents = stream.GetData ();
						schProject = loadData(schProject, contents);
					}
				}
			}
			Console.WriteLine("4-----SchDoc-----4");
			CFStorage schdoc = file.RootStorage.GetStorage ("SchDoc");
			storageNames.Clear();
			schdoc.VisitEntries(visitor, false);
			foreach(string name in storageNames) {
				// Every direct SchDoc entry is taken to be a storage holding a "Data" storage;
				// only the PageName lookup inside it uses Try.
				schdoc.GetStorage (name).GetStorage ("Data").TryGetStream (PageName, out	CFStream pageStream);
				if (pageStream != null) {				
					byte[] contents = pageStream.GetData ();
					schProject = ParsingSegmentPage(schProject, contents);
				}			
			}
			file.Close();
			schProject.Pages.Sort(delegate(SchPageData x,SchPageData y ){ return x.PageIndex - y.PageIndex ;} );

			return GetAfterStreamProperties (schProject);
		}

		/// <summary>
		/// Must run after all loaders have filled Libs and Pages, because it rewrites points and
		/// SVG paths in place.
		/// </summary>
		private static SchProject GetAfterStreamProperties(SchProject schProject)
		{
			foreach (SchPartLibData lib in schProject.Libs) {
				foreach (PartData model in lib.Datas) {					
					 // pad
					if (model.StartPoint != null) {
						// BoundingBox[2] and [3] serve as width and height. With width 40, height
						// 20 and StartPoint (10, 5), the result is (10 - 20, 10 - 5) = (-10, 5):
						// the origin moves to the box centre and Y is mirrored.
						model.StartPoint = new float[] { model.StartPoint [0] - lib.BoundingBox [2] / 2, lib.BoundingBox [3] / 2 - model.StartPoint [1] };
					}
					if (model.EndPoint != null) {
						model.EndPoint = new float[] { model.EndPoint [0] - lib.BoundingBox [2] / 2, lib.BoundingBox [3] / 2 - model.EndPoint [1] };				
					}
					// poly arc
					if (model is SchSvgGraph graph) {
						string newGraph = string.Empty;
						string[] segments = graph.Svg.Split(new char[]{'M',
                'A',
                'L',
                'C',
                'Z'},StringSplitOptions.RemoveEmptyEntries );
						foreach(string segment in segments) {
							string[] values = segment.Split(new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries);
							// Splitting on the command letters leaves each segment as bare
							// numbers, so the command is inferred from the count: 2 means a point,
							// 6 a cubic curve, 7 an arc. Any other count is dropped. The first
							// point is a move and every later point a line-to.
							if (values.Length == 2) {
								newGraph += newGraph == string.Empty ? "M" : "L";
								// Same mapping as StartPoint: x minus half the width, and half the
								// height minus y.
								newGraph += float.Parse (values [0]) - lib.BoundingBox [2] / 2 + ","
								+ (lib.BoundingBox [3] / 2 - float.Parse (values [1]));
							} else if (values.Length == 6) {
								newGraph += "C"
								+ (float.Parse (values [0]) - lib.BoundingBox [2] / 2) + ","
								+ (lib.BoundingBox [3] / 2 - float.Parse (values [1])) + ","
								+ (float.Parse (values [2]) - lib.BoundingBox [2] / 2) + ","
								+ (lib.BoundingBox [3] / 2 - float.Parse (values [3])) + ","
								+ (float.Parse (values [4]) - lib.BoundingBox [2] / 2) + ","
								+ (lib.BoundingBox [3] / 2 - float.Parse (values [5]));
							} else if (values.Length == 7) {
								// The radii, rotation and large-arc flag are copied as they are.
								// The sweep flag is turned from 0 to 1 or from 1 to 0, because
								// mirroring Y reverses the arc's direction. Only the end point is
								// moved.
								newGraph += "A"
								+ values [0] + ","
								+ values [1] + ","
								+ values [2] + ","
								+ values [3] + ","
								+ Math.Abs (int.Parse (values [4]) - 1) + ","
								+ (float.Parse (values [5]) - lib.BoundingBox [2] / 2) + ","
								+ (lib.BoundingBox [3] / 2 - float.Parse (values [6]));

							}
						}
						// Splitting removed every 'Z', so a closing Z is put back only when the
						// path ended with one; any Z earlier in the path is lost.
						if (graph.Svg.EndsWith("Z")) {
							newGraph += "Z";
						}
						graph.Svg = newGraph;
					}
				}
			}

			foreach (SchPageData pageData in schProject.Pages) {
				// The page height is truncated to an int before mirroring, so fractional heights
				// shift all Y values by the dropped fraction.
				int pageHeight = (int)pageData.PageSize.Height;
				foreach (PartData model in pageData.Parts) {
					if (model.StartPoint != null) {
						model.StartPoint = new float[] { model.StartPoint [0], pageHeight - model.StartPoint [1] };
					}
					if (model.EndPoint != null) {
						model.EndPoint = new float[] { model.EndPoint [0], pageHeight - model.EndPoint [1] };				
					}
					if (model is SchPartData partData) {						
						// A placed part is linked to its library when LibReference equals
						// PartLibId. Parts with no match keep only the mirrored points above.
						SchPartLibData lib = schProject.Libs.Find (item => item.PartLibId == partData.Propertys.LibReference);
						if (lib == null) {
							continue;
						}
						// Moves StartPoint by half the bounding box. With width 40, height 20 and
						// rotation 0, (100, 50) becomes (120, 40).
						if (model.Rotation == 0 || model.Rotation == 180) {
							model.StartPoint = new float[] { model.StartPoint [0] + lib.BoundingBox [2] / 2,
								model.StartPoint [1] - lib.BoundingBox [3] / 2 };
						}
						// At quarter turns the box is turned, so width and height swap: with
						// rotation 90, (100, 50) becomes (110, 30).
						if (model.Rotation == 90 || model.Rotation == 270) {
							model.StartPoint = new float[] { model.StartPoint [0] + lib.BoundingBox [3] / 2,
								model.StartPoint [1] - lib.BoundingBox [2] / 2 };
							// Maps 90 to -90 and 270 to 90, reversing the turn direction to match
							// the mirrored Y axis.
							model.Rotation = model.Rotation - 180;
						}					
					}
					// Same rewrite of path commands as for library graphs, but with no centring;
					// only Y is mirrored against pageHeight.
					if (model is SchSvgGraph graph) {
						string newGraph = string.Empty;
						string[] segments = graph.Svg.Split (new char[]{'M',
							'A',
							'L',
							'C',
							'Z'},StringSplitOptions.RemoveEmptyEntries );
						foreach (string segment in segments) {
							string[] values = segment.Split (new char[]{ ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
							if (values.Length == 2) {
								newGraph += newGraph == string.Empty ? "M" : "L";
								newGraph += float.Parse (values [0]) + ","
								+ (pageHeight - float.Parse (values [1]));
							} else if (values.Length == 6) {
								newGraph += "C"
								+ (float.Parse (values [0])) + ","
								+ (pageHeight - float.Parse (values [1])) + ","
								+ (float.Parse (values [2])) + ","
								+ (pageHeight - float.Parse (values [3])) + ","
								+ (float.Parse (values [4])) + ","
								+ (pageHeight - float.Parse (values [5]));
							} else if (values.Length == 7) {
								newGraph += "A"
								+ values [0] + ","
								+ values [1] + ","
								+ values [2] + ","
								+ values [3] + ","
								+ Math.Abs (int.Parse (values [4]) - 1) + ","
								+ (float.Parse (values [5])) + ","
								+ (pageHeight - float.Parse (values [6]));

							}
						}
						if (graph.Svg.EndsWith ("Z")) {
							newGraph += "Z";
						}
						graph.Svg = newGraph;
					}
				}
			}
			return schProject;
		}

		/// <summary>
		/// Sets the shared Paint typeface by font family name and re-orders the pages by Name,
		/// which replaces the PageIndex order from loading. It then calls CreateNetDatas for every
		/// library part and then for every page part, passing the full Libs list each time.
		/// </summary>
		public static SchProject GetPagesViewData(SchProject schProject)
		{
			DsnGlobal.Paint.Typeface = SKTypeface.FromFamilyName ("宋体");
			schProject.Pages = schProject.Pages.OrderBy (s => s.Name).ToList ();
			//对模块数据进行处理
			foreach (SchPartLibData lib in schProject.Libs) {
				//从不同类型的原件中获取原件基本信息
				foreach (PartData libPart in lib.Datas) {
					CreateNetDatas (libPart, schProject.Libs);
				}
			}

			List<string> usedPackages= new List<string>() ;
			foreach (SchPageData page in schProject.Pages) {
				foreach (PartData part in page.Parts) {
					CreateNetDatas (part, schProject.Libs);
					if( part is SchPartData){
						// Packages are collected only from SchPartData entries; other page items
						// do not keep a library alive.
						usedPackages.Add (((SchPartData)part).Propertys.Package);
					}				
				}
			}

			// Runs after every CreateNetDatas call, so those calls still saw all libraries. A
			// library survives only if its Name equals some placed part's Package, which is a
			// different key from the LibReference/PartLibId match used for positioning.
			schProject.Libs.RemoveAll(lib => usedPackages.Contains(lib.Name)== false);
			return schProject;

		}

	}
}
