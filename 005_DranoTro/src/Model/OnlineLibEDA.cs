using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace DranoTro.Model
{
    public class GraphPath
    {
        private string _data;

        /// <summary>
        /// The path is rebuilt from Data and never serialized.
        /// </summary>
        [JsonIgnore]
        public SKPath Path = new SKPath();

        [JsonIgnore] SKBitmap _bitmap = new SKBitmap();

        public string ID;

        public float[] XY = new float[2];

        public float Rot;

        public float Width;

        public string Color;

        public bool IsFill;

        public GraphPath()
        {
        }

        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;

                // Rot and XY are read at the moment Data is set. If they are set later, Path keeps
                // the old position. JSON fields declared before Data are read first. The SVG
                // element openings that CreateNetDatas writes are read as their PathType strings.
                Path = DsnGlobal.GetGraphFromData(DsnGlobal.GetPathTypeData(_data), Rot, new SKPoint(XY[0], XY[1]));

                // Solid and Text shapes are filled; other shapes keep whatever IsFill already
                // held.
                if (_data.StartsWith("Solid") || _data.StartsWith("Text"))
                {
                    IsFill = true;
                }
            }
        }

        public float[] BoundBox
        {
            get
            {
                return new float[] { Path.Bounds.Left, Path.Bounds.Top, Path.Bounds.Right, Path.Bounds.Bottom };
            }
        }

        /// <summary>
        /// 绘制图片
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="layerColor"></param>
        public void DrawPic(SKCanvas canvas, SchPicGraph picGraph, string layerColor = null, byte alpha = 255)
        {
            // Culling is skipped for an empty path, since it gives no bounds to test.
            if (Path.Bounds.Width + Path.Bounds.Height > 0)
            {
                if (canvas.QuickReject(this.Path)) return;
            }

            DsnGlobal.Paint.StrokeWidth = this.Width;
            DsnGlobal.Paint.IsStroke = !this.IsFill;

            if (layerColor != null) DsnGlobal.Paint.Color = SKColor.Parse(layerColor).WithAlpha(alpha);
            // The shape's own colour overrides the layer colour. With neither set, the shared
            // paint keeps its last colour.
            if (this.Color != null) DsnGlobal.Paint.Color = SKColor.Parse(this.Color).WithAlpha(alpha);

            // Pic holds two hex characters per byte. Example: "FF00" gives two bytes, 255 and 0.
            var bytes = new byte[picGraph.Pic.Length / 2];

            for (int i = 0; i < picGraph.Pic.Length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(picGraph.Pic.Substring(i, 2), 16);
            }
            // The decoded bitmap is released once drawn.
            using (_bitmap = SKBitmap.Decode(bytes))
            {
                canvas.DrawBitmap(_bitmap, new SKRect(picGraph.StartPoint[0], picGraph.StartPoint[1], picGraph.EndPoint[0], picGraph.EndPoint[1]));
            }
        }

        /// <summary>
        /// 绘制图形
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="layerColor"></param>
        public void DrawGraph(SKCanvas canvas, string layerColor = null, byte alpha = 255)
        {
            // Culling is skipped when either side is zero, such as a flat line, so those are
            // always drawn.
            if (Math.Min(Path.Bounds.Width, Path.Bounds.Height) != 0)
            {
                if (canvas.QuickReject(this.Path)) return;
            }

            // DsnGlobal.Paint is one shared paint, so drawing must not run at the same time on
            // several threads.
            DsnGlobal.Paint.StrokeWidth = this.Width;
            DsnGlobal.Paint.IsStroke = !this.IsFill;

            if (layerColor != null) DsnGlobal.Paint.Color = SKColor.Parse(layerColor).WithAlpha(alpha);
            if (this.Color != null) DsnGlobal.Paint.Color = SKColor.Parse(this.Color).WithAlpha(alpha);

            canvas.DrawPath(this.Path, DsnGlobal.Paint);
        }
    }

    public class GyroProperty
    {
        public string ResID = string.Empty;

        public string UploadUserID = string.Empty;

        public float PinPrice;
    }

    /// <summary>
    /// 自定义反序列化方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jsonObject);

        public override bool CanConvert(Type objectType)
        {
            // Matches T and all its subclasses, so nested PartData values also go through this
            // converter.
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);
            var target = Create(objectType, jsonObject);
            // Create only chooses the class; Populate then fills in the fields from the same JSON.
            serializer.Populate(jsonObject.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // This converter only reads. Set CanWrite to false before using it for writing.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 根据Type进行反序列化处理
    /// </summary>
    public class JsonPartDataConverter : JsonCreationConverter<PartData>
    {
        protected override PartData Create(Type objectType, JObject jsonObject)
        {
            // A missing "Type" key throws a NullReferenceException here.
            switch (jsonObject["Type"].ToString())
            {
                case "Line":
                case "Wire":
                case "line":
                    return new SchLineGraph();

                case "Pin":
                    return new SchLibPinGraph();     // 管脚元器件的电子器件图，如电阻、二极管等电子器件

                case "Box":
                    return new SchBoxGraph();

                case "Junction":
                    return new SchJunctionGraph();

                case "Text":
                case "Label":
                    return new SchTextGraph();

                case "Ellipse":
                    return new SchEllipseGraph();

                case "Svg":
                    return new SchSvgGraph();

                case "Part":
                case "Port":
                case "PIC":
                case "OffPage":
                case "PadPin":
                    return new SchPartData();

                case "Pic":
                    return new SchPicGraph();

                // Unknown types fall back to the base PartData rather than failing.
                default:
                    return new PartData();
            }
        }
    }

    /// <summary>
    /// 立创EDA封装详细解析
    /// </summary>
    public class LCEDAPackageDetail
    {
        public string title;

        /// <summary>
        /// 所有对象数据
        /// </summary>
        public LCEDAPackageParentData dataStr;
    }

    /// <summary>
    /// 元器件封装对象数据
    /// </summary>
    public class LCEDAPackageParentData
    {
        public LCEDAPackageParentHead head;

        public List<string> shape;
    }

    /// <summary>
    /// 元器件封装对象 头部 尺寸信息
    /// </summary>
    public class LCEDAPackageParentHead
    {
        public LCEDAPackageParentHeadPara c_para;

        public float x;
        public float y;
    }

    /// <summary>
    /// Head parameters: the part's name, its reference prefix and its package.
    /// </summary>
    public class LCEDAPackageParentHeadPara
    {
        public string name;
        public string pre;
        public string package;
    }

    /// <summary>
    /// A component from the online library: its symbol (dataStr, or one per subpart) and its
    /// footprint.
    /// </summary>
    public class LCEDASchAndPCBPackageDatas
    {
        public string title;

        public LCEDAPartParentData dataStr;

        public List<LCEDAPartParent_tag> subparts;

        public LCEDAPackageDetail LCPCBPackageData;
    }

    /// <summary>
    /// One subpart of a component.
    /// </summary>
    public class LCEDAPartParent_tag
    {
        public LCEDAPartParentData dataStr;
    }

    /// <summary>
    /// Symbol data: head origin and parameters, the '~'-separated shape strings and the stored
    /// bound box.
    /// </summary>
    public class LCEDAPartParentData
    {
        public LCEDAPackageParentHead head;

        public string[] shape;

        public LCEDAPartBBox BBox;
    }

    public class LCEDAPartBBox
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }

    /// <summary>
    /// What a part search answers: the part's number and its package.
    /// </summary>
    public class LCEDAPart
    {
        public string number;
        public string package;
    }
}
