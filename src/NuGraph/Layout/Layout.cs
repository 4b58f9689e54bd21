using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout.Algorithms;

namespace i2.Notebook.NuGraph.Layout
{
	/// <summary>
	/// The box of one vertex: Position is its top-left corner.
	/// </summary>
	public class VertexGeometry
	{
		public Point Position { get; set; }

		public Size Size { get; set; }

		public Point Center
		{
			get { return new Point(Position.X + Size.Width / 2, Position.Y + Size.Height / 2); }
		}
	}

	/// <summary>
	/// The path of one edge: the control points between its two ends, from Vertex1 to Vertex2.
	/// </summary>
	public class EdgeGeometry
	{
		private readonly List<Point> mControlPoints = new List<Point>();

		public int ControlPointCount
		{
			get { return mControlPoints.Count; }
		}

		public Point GetControlPoint(int i)
		{
			return mControlPoints[i];
		}

		internal List<Point> ControlPoints
		{
			get { return mControlPoints; }
		}
	}

	/// <summary>
	/// The geometry of a graph's vertices and edges. Asking for an item that was never added
	/// throws KeyNotFoundException.
	/// </summary>
	public class Layout<TVertex, TEdge>
	{
		private readonly Dictionary<TVertex, VertexGeometry> mVertices = new Dictionary<TVertex, VertexGeometry>();
		private readonly Dictionary<TEdge, EdgeGeometry> mEdges = new Dictionary<TEdge, EdgeGeometry>();

		public void Clear()
		{
			mVertices.Clear();
			mEdges.Clear();
		}

		/// <summary>
		/// Gives the vertex a geometry; one already there is kept.
		/// </summary>
		public void AddVertex(TVertex v)
		{
			if (!mVertices.ContainsKey(v))
			{
				mVertices.Add(v, new VertexGeometry());
			}
		}

		/// <summary>
		/// Gives the edge an empty path; a path already there is kept.
		/// </summary>
		public void AddEdge(TEdge e)
		{
			if (!mEdges.ContainsKey(e))
			{
				mEdges.Add(e, new EdgeGeometry());
			}
		}

		public VertexGeometry Geometry(TVertex v)
		{
			return mVertices[v];
		}

		public EdgeGeometry Geometry(TEdge e)
		{
			return mEdges[e];
		}

		public void ClearEdgePath(TEdge e)
		{
			mEdges[e].ControlPoints.Clear();
		}

		public void AddControlPoint(TEdge e, Point p)
		{
			mEdges[e].ControlPoints.Add(p);
		}

		public void InsertControlPoint(TEdge e, int index, Point p)
		{
			mEdges[e].ControlPoints.Insert(index, p);
		}

		/// <summary>
		/// The smallest box around every vertex box and every control point; an empty Rect when
		/// there are none.
		/// </summary>
		public Rect BoundingBox()
		{
			var any = false;
			double left = 0, top = 0, right = 0, bottom = 0;
			Action<double, double> include = (x, y) =>
			{
				if (!any)
				{
					left = right = x;
					top = bottom = y;
					any = true;
				}
				else
				{
					left = Math.Min(left, x);
					right = Math.Max(right, x);
					top = Math.Min(top, y);
					bottom = Math.Max(bottom, y);
				}
			};

			foreach (var g in mVertices.Values)
			{
				include(g.Position.X, g.Position.Y);
				include(g.Position.X + g.Size.Width, g.Position.Y + g.Size.Height);
			}
			foreach (var g in mEdges.Values)
			{
				foreach (var p in g.ControlPoints)
				{
					include(p.X, p.Y);
				}
			}

			return new Rect { X = left, Y = top, Width = right - left, Height = bottom - top };
		}
	}

	/// <summary>
	/// Draws a layout algorithm's Layout: PreRender, each vertex, each edge, then PostRender.
	/// </summary>
	public abstract class RendererBase<TGraph, TVertex, TEdge, TLayoutAlgorithm>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
		where TLayoutAlgorithm : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
	{
		private readonly TLayoutAlgorithm mAlgorithm;

		protected RendererBase(TLayoutAlgorithm algorithm)
		{
			mAlgorithm = algorithm;
		}

		public void Render()
		{
			var layout = mAlgorithm.Layout;
			var graph = mAlgorithm.VisitedGraph;
			PreRender(layout);
			foreach (var v in graph.Vertices)
			{
				DrawVertex(v, layout);
			}
			foreach (var e in graph.Edges)
			{
				DrawEdge(e, layout);
			}
			PostRender(layout);
		}

		protected abstract void PreRender(Layout<TVertex, TEdge> layout);

		protected abstract void DrawVertex(TVertex v, Layout<TVertex, TEdge> layout);

		protected abstract void DrawEdge(TEdge e, Layout<TVertex, TEdge> layout);

		protected abstract void PostRender(Layout<TVertex, TEdge> layout);
	}
}
