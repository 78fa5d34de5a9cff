// Stand-in for the RTree package's RTree<T> and Rectangle (namespace RTree) as DranoTro calls
// them: each item is stored under its rectangle in the spatial index of the RBush.Signed package.
using System;
using RBush;

namespace RTree
{
    /// <summary>
    /// An axis-aligned box given by two corners in any order. The index is planar, so z1 and z2
    /// are not indexed.
    /// </summary>
    public class Rectangle
    {
        internal readonly Envelope Envelope;

        public Rectangle(float x1, float y1, float x2, float y2, float z1, float z2)
        {
            Envelope = new Envelope(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2));
        }
    }

    public class RTree<T>
    {
        private readonly RBush<Entry> index = new RBush<Entry>();

        public void Add(Rectangle rect, T item)
        {
            index.Insert(new Entry(rect, item));
        }

        private sealed class Entry : ISpatialData
        {
            private readonly Envelope envelope;

            internal readonly T Item;

            internal Entry(Rectangle rectangle, T item)
            {
                envelope = rectangle.Envelope;
                Item = item;
            }

            public ref readonly Envelope Envelope => ref envelope;
        }
    }
}
