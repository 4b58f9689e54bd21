using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Concepts
{
	/// <summary>
	/// An item known by a string id.
	/// </summary>
	public interface IIdentifiable
	{
		string ID { get; }
	}

	/// <summary>
	/// An edge between two vertices; in a directed graph it runs from Vertex1 to Vertex2.
	/// </summary>
	public interface IEdge<TVertex>
	{
		TVertex Vertex1 { get; }
		TVertex Vertex2 { get; }
	}

	public interface IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		bool IsDirected { get; }
	}

	public interface IMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// Adds the vertex; false when the graph refuses it.
		/// </summary>
		bool AddVertex(TVertex v);

		/// <summary>
		/// Adds the edge; false when the graph refuses it.
		/// </summary>
		bool AddEdge(TEdge e);

		/// <summary>
		/// Removes every vertex and edge.
		/// </summary>
		void Clear();
	}

	public interface IVertexListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		IEnumerable<TVertex> Vertices { get; }
		int VertexCount { get; }
	}

	public interface IEdgeListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		IEnumerable<TEdge> Edges { get; }
	}

	public interface IVertexFactory<TVertex>
	{
		TVertex CreateVertex();
	}

	public interface IIdentifiableVertexFactory<TVertex>
	{
		TVertex CreateVertex(string id);
	}

	public interface IEdgeFactory<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		TEdge CreateEdge(TVertex v1, TVertex v2);
	}

	public interface IIdentifiableEdgeFactory<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		TEdge CreateEdge(TVertex v1, TVertex v2, string id);
	}
}
