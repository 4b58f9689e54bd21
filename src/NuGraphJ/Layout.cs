using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using NgRect = i2.Notebook.NuGraph.Geometry.Rect;

namespace i2.Notebook.NuGraphJ.Layout
{
    public struct NgPoint
    {
        private readonly double                 mX;
        private readonly double                 mY;

        public NgPoint(double x, double y)
        {
            mX = x;
            mY = y;
        }

        public double X
        {
            get { return mX; }
        }

        public double Y
        {
            get { return mY; }
        }

        public static NgPoint Add(NgPoint point, NgVector vector)
        {
            return new NgPoint(point.X + vector.X, point.Y + vector.Y);
        }
    }

    public struct NgVector
    {
        private readonly double                 mX;
        private readonly double                 mY;

        public NgVector(double x, double y)
        {
            mX = x;
            mY = y;
        }

        public double X
        {
            get { return mX; }
        }

        public double Y
        {
            get { return mY; }
        }
    }

    public struct NgSize
    {
        private readonly double                 mWidth;
        private readonly double                 mHeight;

        public NgSize(double width, double height)
        {
            mWidth = width;
            mHeight = height;
        }

        public double Width
        {
            get { return mWidth; }
        }

        public double Height
        {
            get { return mHeight; }
        }
    }

    /// <summary>
    /// Where a vertex's reference point lies relative to its box.
    /// </summary>
    public enum VertexType
    {
        ReferencePointAtCentre,
        ReferencePointAtCentreY,
    }

    /// <summary>
    /// A vertex box given by its centre and extent. Offset runs from the centre to the item's
    /// reference point.
    /// </summary>
    public class VertexGeometry
    {
        private readonly VertexType             mVertexType;
        private readonly NgPoint                mCenter;
        private readonly NgSize                 mExtent;
        private readonly NgVector               mOffset;

        public VertexGeometry(VertexType vertexType, NgPoint centre, NgSize extent, NgVector offset)
        {
            mVertexType = vertexType;
            mCenter = centre;
            mExtent = extent;
            mOffset = offset;
        }

        public VertexType VertexType
        {
            get { return mVertexType; }
        }

        public NgPoint Center
        {
            get { return mCenter; }
        }

        /// <summary>
        /// The top-left corner of the box: the centre less half the extent.
        /// </summary>
        public NgPoint Position
        {
            get { return new NgPoint(mCenter.X - mExtent.Width / 2, mCenter.Y - mExtent.Height / 2); }
        }

        public NgSize Extent
        {
            get { return mExtent; }
        }

        public NgVector Offset
        {
            get { return mOffset; }
        }
    }

    /// <summary>
    /// One link drawn along an edge. The label sits on control-point segment LabelSegment, at
    /// LabelPos percent along it. Data identifies the link.
    /// </summary>
    public class LinkInfo
    {
        private readonly bool                   mHasLabel;
        private readonly int                    mLabelSegment;
        private readonly int                    mLabelPos;
        private readonly int                    mOffset;
        private readonly object                 mData;

        public LinkInfo(bool hasLabel, int labelSegment, int labelPos, int offset, object data)
        {
            mHasLabel = hasLabel;
            mLabelSegment = labelSegment;
            mLabelPos = labelPos;
            mOffset = offset;
            mData = data;
        }

        public bool HasLabel
        {
            get { return mHasLabel; }
        }

        public int LabelSegment
        {
            get { return mLabelSegment; }
        }

        public int LabelPos
        {
            get { return mLabelPos; }
        }

        public int Offset
        {
            get { return mOffset; }
        }

        public object Data
        {
            get { return mData; }
        }
    }

    /// <summary>
    /// The control points of an edge, from Vertex1 to Vertex2, and the links drawn along it.
    /// </summary>
    public class EdgeGeometry
    {
        private readonly List<NgPoint>          mControlPoints = new List<NgPoint>();
        private readonly List<LinkInfo>         mLinks = new List<LinkInfo>();
        private int                             mLinkFanOut;

        public int ControlPointCount
        {
            get { return mControlPoints.Count; }
        }

        public int LinkFanOut
        {
            get { return mLinkFanOut; }
            set { mLinkFanOut = value; }
        }

        public IEnumerable<LinkInfo> Links
        {
            get { return mLinks; }
        }

        public void AddControlPoint(NgPoint point)
        {
            mControlPoints.Add(point);
        }

        public NgPoint GetControlPoint(int index)
        {
            return mControlPoints[index];
        }

        public void AddLink(LinkInfo link)
        {
            mLinks.Add(link);
        }

        /// <summary>
        /// Makes the geometry run the other way: the control points are reversed and each label
        /// moves to segment n - s at position 100 - p, n being the number of control points.
        /// Reversing twice gives back the original.
        /// </summary>
        public void Reverse()
        {
            mControlPoints.Reverse();
            int n = mControlPoints.Count;
            for (int i = 0; i < mLinks.Count; ++i)
            {
                LinkInfo li = mLinks[i];
                mLinks[i] = new LinkInfo(li.HasLabel, n - li.LabelSegment, 100 - li.LabelPos, li.Offset, li.Data);
            }
        }
    }

    /// <summary>
    /// The geometry of each vertex and edge of a graph.
    /// </summary>
    public class Layout<TVertex, TEdge>
    {
        private readonly Dictionary<TVertex, VertexGeometry>  mVertexGeometries = new Dictionary<TVertex, VertexGeometry>();
        private readonly Dictionary<TEdge, EdgeGeometry>      mEdgeGeometries = new Dictionary<TEdge, EdgeGeometry>();

        public VertexGeometry this[TVertex v]
        {
            get { return Geometry(v); }
        }

        public EdgeGeometry this[TEdge e]
        {
            get { return Geometry(e); }
        }

        public void Clear()
        {
            mVertexGeometries.Clear();
            mEdgeGeometries.Clear();
        }

        /// <summary>
        /// Sets the vertex's geometry, replacing any it had.
        /// </summary>
        public void AddVertex(TVertex v, VertexGeometry geometry)
        {
            mVertexGeometries[v] = geometry;
        }

        /// <summary>
        /// Sets the edge's geometry, replacing any it had.
        /// </summary>
        public void AddEdge(TEdge e, EdgeGeometry geometry)
        {
            mEdgeGeometries[e] = geometry;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a vertex with no geometry.
        /// </summary>
        public VertexGeometry Geometry(TVertex v)
        {
            return mVertexGeometries[v];
        }

        /// <summary>
        /// Throws KeyNotFoundException for an edge with no geometry.
        /// </summary>
        public EdgeGeometry Geometry(TEdge e)
        {
            return mEdgeGeometries[e];
        }

        /// <summary>
        /// The smallest box holding every vertex box and every control point; an empty Rect when
        /// the layout holds neither.
        /// </summary>
        public NgRect BoundingBox()
        {
            double left = double.PositiveInfinity;
            double top = double.PositiveInfinity;
            double right = double.NegativeInfinity;
            double bottom = double.NegativeInfinity;
            foreach (VertexGeometry vg in mVertexGeometries.Values)
            {
                NgPoint p = vg.Position;
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X + vg.Extent.Width);
                bottom = Math.Max(bottom, p.Y + vg.Extent.Height);
            }
            foreach (EdgeGeometry eg in mEdgeGeometries.Values)
            {
                for (int i = 0; i < eg.ControlPointCount; ++i)
                {
                    NgPoint p = eg.GetControlPoint(i);
                    left = Math.Min(left, p.X);
                    top = Math.Min(top, p.Y);
                    right = Math.Max(right, p.X);
                    bottom = Math.Max(bottom, p.Y);
                }
            }
            NgRect box = new NgRect();
            if (left <= right)
            {
                box.X = left;
                box.Y = top;
                box.Width = right - left;
                box.Height = bottom - top;
            }
            return box;
        }
    }

    /// <summary>
    /// Draws a layout of a graph: Render calls PreRender, DrawVertex for each vertex, DrawEdge for
    /// each edge, then PostRender. PostRender is not called if a draw throws.
    /// </summary>
    public abstract class RendererBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly TGraph                 mVisitedGraph;

        protected RendererBase(TGraph graph)
        {
            mVisitedGraph = graph;
        }

        public void Render(Layout<TVertex, TEdge> layout)
        {
            PreRender(layout);
            foreach (TVertex v in mVisitedGraph.Vertices)
                DrawVertex(v, layout);
            foreach (TEdge e in mVisitedGraph.Edges)
                DrawEdge(e, layout);
            PostRender(layout);
        }

        protected abstract void PreRender(Layout<TVertex, TEdge> layout);

        protected abstract void DrawVertex(TVertex v, Layout<TVertex, TEdge> layout);

        protected abstract void DrawEdge(TEdge e, Layout<TVertex, TEdge> layout);

        protected abstract void PostRender(Layout<TVertex, TEdge> layout);
    }
}
