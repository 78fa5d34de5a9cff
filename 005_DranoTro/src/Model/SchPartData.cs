/*
 * Extends PartData for a placed schematic part with graph paths kept out of JSON, plus serialized
 * fixed and user properties. IsInbox tests those paths against a selection box.
 */
using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;

namespace DranoTro.Model
{
    //原理图器件数据
    public class SchPartData : PartData
    {
        [JsonIgnore]
        public List<GraphPath> Graph = new List<GraphPath>();
        public  PartPropertys Propertys = new PartPropertys();
        public Dictionary<string, string> UserPropertys = new Dictionary<string, string>();
        /// <summary>
        /// 是否与选择窗框有交集
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public bool IsInbox(SKRect box)
        {
            foreach (var path in Graph)
            {
                SKRect rect = path.Path.Bounds;
                if (!rect.IsEmpty)
                {
                    // Touching edges count as a hit. Returns at the first hit; an empty Graph list
                    // gives false.
                    if (box.IntersectsWithInclusive(path.Path.Bounds))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
