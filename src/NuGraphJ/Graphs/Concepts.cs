using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Concepts
{
    /// <summary>
    /// An edge joins Vertex1 to Vertex2; in a directed graph it runs from Vertex1 to Vertex2.
    /// </summary>
    public interface IEdge<TVertex>
    {
        TVertex Vertex1 { get; }
        TVertex Vertex2 { get; }
    }

    public interface IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        bool IsDirected { get; }
    }

    public interface IMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Returns false when the graph refuses the vertex.
        /// </summary>
        bool AddVertex(TVertex v);

        /// <summary>
        /// Returns false when the graph refuses the edge.
        /// </summary>
        bool AddEdge(TEdge e);

        /// <summary>
        /// Removes every vertex and edge.
        /// </summary>
        void Clear();
    }

    public interface IVertexListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        IEnumerable<TVertex> Vertices { get; }
        int VertexCount { get; }
    }

    public interface IEdgeListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        IEnumerable<TEdge> Edges { get; }
    }

    public interface IEdgeFactory<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        TEdge CreateEdge(TVertex v1, TVertex v2);
    }

    public interface IIdentifiableEdgeFactory<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        TEdge CreateEdge(TVertex v1, TVertex v2, string id);
    }
}
