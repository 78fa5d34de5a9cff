using Newtonsoft.Json;
using SkiaSharp;
using System;

namespace DranoTro.Model
{
    /// <summary>
    /// One PCB shape on a layer. Path is rebuilt from Data and never saved.
    /// </summary>
    public class PcbPathData
    {
        private string _data;

        public string Layer;

        /// <summary>
        /// Stroke width of a track, arc or outline.
        /// </summary>
        public float Width;

        /// <summary>
        /// Declared before Data, so JSON reads it first: Data places the shape at XY.
        /// </summary>
        public float[] XY = new float[2];

        public bool IsFill;

        [JsonIgnore]
        public SKPath Path = new SKPath();

        public PcbPathData()
        {
        }

        /// <summary>
        /// A copy with its own path.
        /// </summary>
        public PcbPathData(PcbPathData source)
        {
            _data = source._data;
            Layer = source.Layer;
            Width = source.Width;
            XY = new float[] { source.XY[0], source.XY[1] };
            IsFill = source.IsFill;
            Path = new SKPath(source.Path);
        }

        /// <summary>
        /// A copy whose outline lies grow units outside the source outline (inside when grow is
        /// negative), as solder mask and paste openings lie around a pad.
        /// </summary>
        public PcbPathData(PcbPathData source, float grow) : this(source)
        {
            if (grow == 0)
            {
                return;
            }
            using (SKPaint paint = new SKPaint { IsStroke = true, StrokeWidth = 2 * Math.Abs(grow), StrokeJoin = SKStrokeJoin.Round, StrokeCap = SKStrokeCap.Round })
            using (SKPath border = new SKPath())
            {
                paint.GetFillPath(source.Path, border);
                Path = source.Path.Op(border, grow > 0 ? SKPathOp.Union : SKPathOp.Difference) ?? Path;
            }
        }

        /// <summary>
        /// A copy placed the way a pin or via places its pad: mirrored in X when mirror is set,
        /// then turned by rot degrees, then moved to xy.
        /// </summary>
        public PcbPathData(PcbPathData source, bool mirror, float rot, float[] xy) : this(source)
        {
            SKMatrix matrix = SKMatrix.CreateScale(mirror ? -1 : 1, 1)
                .PostConcat(SKMatrix.CreateRotationDegrees(rot))
                .PostConcat(SKMatrix.CreateTranslation(xy[0], xy[1]));
            Path.Transform(matrix);
            SKPoint point = matrix.MapPoint(XY[0], XY[1]);
            XY = new float[] { point.X, point.Y };
        }

        /// <summary>
        /// "E w h" is an ellipse w wide and h high centred on XY; any other text is SVG path data
        /// moved by XY.
        /// </summary>
        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                SKPoint at = new SKPoint(XY[0], XY[1]);
                if (_data.StartsWith("E"))
                {
                    Path = DsnGlobal.GetGraphFromData("Oval~" + _data.Substring(1).Replace(' ', '~'), 0, at);
                }
                else
                {
                    Path = DsnGlobal.GetGraphFromData("Path~" + _data, 0, at);
                }
            }
        }
    }
}
