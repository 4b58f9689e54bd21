using System.Collections.Generic;
using System.Collections.ObjectModel;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations
{
	public class Edge<TVertex> : IEdge<TVertex>
	{
		private readonly TVertex mVertex1;
		private readonly TVertex mVertex2;

		public Edge(TVertex v1, TVertex v2)
		{
			mVertex1 = v1;
			mVertex2 = v2;
		}

		public TVertex Vertex1
		{
			get { return mVertex1; }
		}

		public TVertex Vertex2
		{
			get { return mVertex2; }
		}
	}

	/// <summary>
	/// The one implementation behind every graph representation: vertices and edges kept in the
	/// order they were added, with the rules on parallel edges and self-loops fixed at construction.
	/// </summary>
	public abstract class GraphBase<TVertex, TEdge> :
		IMutableGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly bool mDirected;
		private readonly bool mAllowParallelEdges;
		private readonly bool mAllowSelfLoops;

		private readonly List<TVertex> mVertices;
		private readonly List<TEdge> mEdges;
		private readonly ReadOnlyCollection<TVertex> mVerticesView;
		private readonly ReadOnlyCollection<TEdge> mEdgesView;

		/// <summary>
		/// For each vertex, the vertices its edges lead to; an undirected edge is entered at both
		/// ends, so one lookup finds it either way round.
		/// </summary>
		private readonly Dictionary<TVertex, HashSet<TVertex>> mNeighbours;

		protected GraphBase(bool directed, bool allowParallelEdges, bool allowSelfLoops)
			: this(directed, allowParallelEdges, allowSelfLoops, 0, 0)
		{
		}

		protected GraphBase(bool directed, bool allowParallelEdges, bool allowSelfLoops, int vertexCapacity, int edgeCapacity)
		{
			mDirected = directed;
			mAllowParallelEdges = allowParallelEdges;
			mAllowSelfLoops = allowSelfLoops;
			mVertices = new List<TVertex>(vertexCapacity);
			mEdges = new List<TEdge>(edgeCapacity);
			mVerticesView = mVertices.AsReadOnly();
			mEdgesView = mEdges.AsReadOnly();
			mNeighbours = new Dictionary<TVertex, HashSet<TVertex>>(vertexCapacity);
		}

		public bool IsDirected
		{
			get { return mDirected; }
		}

		public IEnumerable<TVertex> Vertices
		{
			get { return mVerticesView; }
		}

		public int VertexCount
		{
			get { return mVertices.Count; }
		}

		public IEnumerable<TEdge> Edges
		{
			get { return mEdgesView; }
		}

		/// <summary>
		/// Adds the vertex; false when it is already in the graph.
		/// </summary>
		public virtual bool AddVertex(TVertex v)
		{
			if (mNeighbours.ContainsKey(v))
			{
				return false;
			}
			mNeighbours.Add(v, new HashSet<TVertex>());
			mVertices.Add(v);
			return true;
		}

		/// <summary>
		/// Adds the edge; false when an end is not in the graph, when it is a refused self-loop, or
		/// when it would be a refused parallel edge.
		/// </summary>
		public virtual bool AddEdge(TEdge e)
		{
			var v1 = e.Vertex1;
			var v2 = e.Vertex2;
			HashSet<TVertex> out1;
			if (!mNeighbours.TryGetValue(v1, out out1) || !mNeighbours.ContainsKey(v2))
			{
				return false;
			}
			if (!mAllowSelfLoops && EqualityComparer<TVertex>.Default.Equals(v1, v2))
			{
				return false;
			}
			if (!mAllowParallelEdges && out1.Contains(v2))
			{
				return false;
			}
			out1.Add(v2);
			if (!mDirected)
			{
				mNeighbours[v2].Add(v1);
			}
			mEdges.Add(e);
			return true;
		}

		public void Clear()
		{
			mVertices.Clear();
			mEdges.Clear();
			mNeighbours.Clear();
		}
	}

	/// <summary>
	/// Directed or not as asked; parallel edges and self-loops allowed.
	/// </summary>
	public class HGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public HGraph(bool directed)
			: base(directed, true, true)
		{
		}
	}

	/// <summary>
	/// Directed or not as asked; parallel edges and self-loops allowed. The capacities only
	/// pre-size the storage.
	/// </summary>
	public class VertexAndEdgeListGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public VertexAndEdgeListGraph(bool directed)
			: base(directed, true, true)
		{
		}

		public VertexAndEdgeListGraph(bool directed, int vertexCapacity, int edgeCapacity)
			: base(directed, true, true, vertexCapacity, edgeCapacity)
		{
		}
	}

	public class UGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public UGraph(bool directed, bool allowParallelEdges)
			: base(directed, allowParallelEdges, true)
		{
		}
	}

	public class DGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public DGraph(bool directed, bool allowParallelEdges)
			: base(directed, allowParallelEdges, true)
		{
		}
	}

	public class BGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public BGraph(bool directed, bool allowParallelEdges)
			: base(directed, allowParallelEdges, true)
		{
		}
	}

	/// <summary>
	/// Never directed; self-loops allowed.
	/// </summary>
	public class UndirectedGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public UndirectedGraph(bool allowParallelEdges)
			: base(false, allowParallelEdges, true)
		{
		}
	}

	/// <summary>
	/// Always directed.
	/// </summary>
	public class DirectedGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public DirectedGraph(bool allowSelfLoops, bool allowParallelEdges)
			: base(true, allowParallelEdges, allowSelfLoops)
		{
		}
	}

	/// <summary>
	/// Always directed.
	/// </summary>
	public class BidirectionalGraph<TVertex, TEdge> : GraphBase<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		public BidirectionalGraph(bool allowSelfLoops, bool allowParallelEdges)
			: base(true, allowParallelEdges, allowSelfLoops)
		{
		}
	}
}
