/*
 * Keeps graphs as plain vertex and edge lists in the order added, with hash sets beside them for
 * quick checks. NgGraph holds all the state: AddVertex fills a vertex set and list together, and
 * AddEdge admits an edge only when both ends are already in that set and, with parallel edges off,
 * its end pair is new to a pair set whose comparer ignores order in undirected graphs. The
 * subclasses only fix or pass through the two constructor flags.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    /// <summary>
    /// An item that carries a string identifier.
    /// </summary>
    public interface INgIdentifiable
    {
        string ID { get; }
    }

    /// <summary>
    /// Edge adds no Equals override, so two edges with the same ends are still different keys in
    /// hash sets and dictionaries, and a graph that allows parallel edges stores both.
    /// </summary>
    public class Edge<TVertex> : IEdge<TVertex>
    {
        private readonly TVertex                mVertex1;
        private readonly TVertex                mVertex2;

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
    /// Vertex and edge lists kept in the order they were added. A vertex is refused if already
    /// there, an edge if either end is missing or, when parallel edges are not allowed, if an edge
    /// already joins the same two vertices (either way round when undirected). Self-loops are
    /// allowed.
    /// </summary>
    public abstract class NgGraph<TVertex, TEdge> : IMutableGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly bool                   mDirected;
        private readonly bool                   mAllowParallelEdges;
        /// <summary>
        /// Holds vertices in the order added; mVertexSet beside it answers membership in constant
        /// time and always holds the same items.
        /// </summary>
        private readonly List<TVertex>          mVertices;
        private readonly HashSet<TVertex>       mVertexSet;
        private readonly List<TEdge>            mEdges;
        /// <summary>
        /// Filled only when parallel edges are refused; with them allowed, AddEdge never touches
        /// it.
        /// </summary>
        private readonly HashSet<VertexPair>    mJoinedPairs;
        /// <summary>
        /// Views made once over the live lists: they show later additions and Clear, and
        /// enumerating one while an item is added throws InvalidOperationException.
        /// </summary>
        private readonly ReadOnlyCollection<TVertex> mVertexView;
        private readonly ReadOnlyCollection<TEdge>   mEdgeView;

        protected NgGraph(bool directed, bool allowParallelEdges)
            : this(directed, allowParallelEdges, 0, 0)
        {
        }

        /// <summary>
        /// The capacities pre-size only the two lists, not the hash sets; a negative capacity makes
        /// the List constructor throw ArgumentOutOfRangeException.
        /// </summary>
        protected NgGraph(bool directed, bool allowParallelEdges, int vertexCapacity, int edgeCapacity)
        {
            mDirected = directed;
            mAllowParallelEdges = allowParallelEdges;
            mVertices = new List<TVertex>(vertexCapacity);
            mVertexSet = new HashSet<TVertex>();
            mEdges = new List<TEdge>(edgeCapacity);
            mJoinedPairs = new HashSet<VertexPair>(new VertexPairComparer(directed));
            mVertexView = mVertices.AsReadOnly();
            mEdgeView = mEdges.AsReadOnly();
        }

        public bool IsDirected
        {
            get { return mDirected; }
        }

        public IEnumerable<TVertex> Vertices
        {
            get { return mVertexView; }
        }

        public int VertexCount
        {
            get { return mVertices.Count; }
        }

        public IEnumerable<TEdge> Edges
        {
            get { return mEdgeView; }
        }

        public virtual bool AddVertex(TVertex v)
        {
            // The set is tried first, so a duplicate never reaches the list; matching uses the
            // vertex type's default equality.
            if (!mVertexSet.Add(v))
                return false;
            mVertices.Add(v);
            return true;
        }

        public virtual bool AddEdge(TEdge e)
        {
            // Both ends are checked before a pair is recorded, so an edge refused for a missing
            // end leaves no pair to block a later edge. Example with vertices a and b and no
            // parallel edges: once (a,b) is added, (b,a) is refused when undirected but added when
            // directed.
            if (!mVertexSet.Contains(e.Vertex1) || !mVertexSet.Contains(e.Vertex2))
                return false;
            if (!mAllowParallelEdges && !mJoinedPairs.Add(new VertexPair(e.Vertex1, e.Vertex2)))
                return false;
            mEdges.Add(e);
            return true;
        }

        public virtual void Clear()
        {
            // Each list is cleared together with its set, so later checks never run against stale
            // members.
            mEdges.Clear();
            mJoinedPairs.Clear();
            mVertices.Clear();
            mVertexSet.Clear();
        }

        private struct VertexPair
        {
            public readonly TVertex V1;
            public readonly TVertex V2;

            public VertexPair(TVertex v1, TVertex v2)
            {
                V1 = v1;
                V2 = v2;
            }
        }

        /// <summary>
        /// Pairs are equal in order, or also swapped when the graph is undirected.
        /// </summary>
        private sealed class VertexPairComparer : IEqualityComparer<VertexPair>
        {
            private readonly bool _directed;
            private readonly EqualityComparer<TVertex> _vertexComparer = EqualityComparer<TVertex>.Default;

            public VertexPairComparer(bool directed)
            {
                _directed = directed;
            }

            /// <summary>
            /// (a,b) always equals (a,b); it equals (b,a) only when undirected.
            /// </summary>
            public bool Equals(VertexPair a, VertexPair b)
            {
                if (_vertexComparer.Equals(a.V1, b.V1) && _vertexComparer.Equals(a.V2, b.V2))
                    return true;
                return !_directed && _vertexComparer.Equals(a.V1, b.V2) && _vertexComparer.Equals(a.V2, b.V1);
            }

            public int GetHashCode(VertexPair p)
            {
                int h1 = _vertexComparer.GetHashCode(p.V1);
                int h2 = _vertexComparer.GetHashCode(p.V2);
                // XOR makes (a,b) and (b,a) hash alike, as Equals needs when undirected; the
                // directed form keeps order, e.g. vertex hashes 1 and 2 give 33, but 2 and 1 give
                // 63.
                return _directed ? unchecked(h1 * 31 + h2) : h1 ^ h2;
            }
        }
    }

    /// <summary>
    /// Graph that allows parallel edges.
    /// </summary>
    public class HGraph<TVertex, TEdge> : NgGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public HGraph(bool directed)
            : base(directed, true)
        {
        }
    }

    /// <summary>
    /// Graph that allows parallel edges; the capacities only pre-size its lists.
    /// </summary>
    public class VertexAndEdgeListGraph<TVertex, TEdge> : NgGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public VertexAndEdgeListGraph(bool directed)
            : base(directed, true)
        {
        }

        public VertexAndEdgeListGraph(bool directed, int vertexCapacity, int edgeCapacity)
            : base(directed, true, vertexCapacity, edgeCapacity)
        {
        }
    }

    /// <summary>
    /// Passes both flags through unchanged, so direction and the parallel-edge rule come from the
    /// caller, not the class.
    /// </summary>
    public class UGraph<TVertex, TEdge> : NgGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public UGraph(bool directed, bool allowParallelEdges)
            : base(directed, allowParallelEdges)
        {
        }
    }

    /// <summary>
    /// The same pass-through as UGraph.
    /// </summary>
    public class BGraph<TVertex, TEdge> : NgGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public BGraph(bool directed, bool allowParallelEdges)
            : base(directed, allowParallelEdges)
        {
        }
    }

    /// <summary>
    /// The same pass-through as UGraph.
    /// </summary>
    public class DGraph<TVertex, TEdge> : NgGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public DGraph(bool directed, bool allowParallelEdges)
            : base(directed, allowParallelEdges)
        {
        }
    }
}
