/*
 * Defines the contracts that tie graph vertices and edges to chart data. Factories turn an
 * EndModel into a vertex, and turn a LinkModel plus its two end vertices into an edge. The vertex,
 * edge and graph interfaces each expose the IChartModel they belong to. Three graph classes extend
 * existing graph representations. Each stores the IChartModel given at construction in a read-only
 * field, and overrides AddVertex and AddEdge so both report true whatever the base call returns.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
	public delegate TVertex ChartVertexFactory<TVertex>(EndModel endModel) where TVertex : IChartVertex;

	/// <summary>
	/// Edges are built from vertices that already exist, so a caller creates both end vertices
	/// before invoking this factory for a LinkModel.
	/// </summary>
	public delegate TEdge ChartEdgeFactory<TVertex, TEdge>(TVertex source, TVertex target, LinkModel linkModel) 
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>;

	public enum ChartItemIdType
	{
		ItemIdentity = 0,
		ItemLabel = 1,
		ItemId = 2,
		SeqId = 3
	}

	public enum CurvedLineSpline
	{
		Catmull_Rom = 0,
		Natural = 1
	}

	public interface IChartVertexFactory<TVertex> where TVertex : IChartVertex
	{
		TVertex CreateVertex(EndModel endModel);
	}

	public interface IChartEdgeFactory<TVertex, TEdge> where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
	{
		TEdge CreateEdge(TVertex v1, TVertex v2, LinkModel linkModel);
	}

	public interface IChartVertex : IIdentifiable
	{
		IChartModel ChartModel { get; }
		EndModel ChartEndModel { get; }
		string Label { get; }
		bool IsSelected { get; }
	}

	public interface IChartEdge<TVertex> : IEdge<TVertex>, IIdentifiable where TVertex : IChartVertex
	{
		IChartModel ChartModel { get; }
		LinkModel ChartLinkModel { get; }
		string Label { get; }
		bool IsSelected { get; }
	}

	public interface IChartGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>  where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
	{
		IChartModel ChartModel { get;}
	}

	public class UChartGraph<TVertex, TEdge> : UGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{		
		public IChartModel ChartModel { get { return mChartModel; } }

		/// <summary>
		/// Parallel edges are disallowed unless the two-argument constructor is used.
		/// </summary>
		public UChartGraph(IChartModel chartModel) : this(chartModel, false)
		{
		}

		public UChartGraph(IChartModel chartModel, bool allowParallelEdges) : base(false, allowParallelEdges)
		{
			mChartModel = chartModel;
		}

		/// <summary>
		/// The base result is discarded and true is returned every time, so a caller cannot learn
		/// from the return value whether the vertex was actually added.
		/// </summary>
		public override bool AddVertex(TVertex v)
		{
			base.AddVertex(v);
			return true;
		}

		public override bool AddEdge(TEdge e)
		{
			base.AddEdge(e);
			return true;
		}

		/// <summary>
		/// Assigned only in the constructors and never changed afterwards, so ChartModel returns
		/// the same instance for the graph's whole lifetime.
		/// </summary>
		readonly IChartModel mChartModel;
	}

	public class UndirectedChartGraph<TVertex, TEdge> : UndirectedGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{
		public IChartModel ChartModel { get { return mChartModel; } }

		public UndirectedChartGraph(IChartModel chartModel) : this(chartModel, false)
		{
		}

		/// <summary>
		/// Unlike UChartGraph, only the parallel-edge flag is forwarded to the base constructor,
		/// with no other leading argument.
		/// </summary>
		public UndirectedChartGraph(IChartModel chartModel, bool allowParallelEdges)
			: base(allowParallelEdges)
		{
			mChartModel = chartModel;
		}

		public override bool AddVertex(TVertex v)
		{
			base.AddVertex(v);
			return true;
		}

		public override bool AddEdge(TEdge e)
		{
			// As with AddVertex, true comes back even when the base rejects the edge, for example
			// a parallel edge when those are disallowed.
			base.AddEdge(e);
			return true;
		}

		readonly IChartModel mChartModel;
	}

	public class VertexAndEdgeListChartGraph<TVertex, TEdge> : VertexAndEdgeListGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{
		public IChartModel ChartModel { get { return mChartModel; } }

		public VertexAndEdgeListChartGraph(IChartModel chartModel, bool directed)
			: base(directed)
		{
			mChartModel = chartModel;
		}

		/// <summary>
		/// Both capacities are passed to the base unchanged, with no range check made here.
		/// </summary>
		public VertexAndEdgeListChartGraph(IChartModel chartModel, bool directed, int vertexCapacity, int edgeCapacity)
			: base(directed, vertexCapacity, edgeCapacity)
		{
			mChartModel = chartModel;
		}

		public override bool AddVertex(TVertex v)
		{
			base.AddVertex(v);
			return true;
		}

		public override bool AddEdge(TEdge e)
		{
			base.AddEdge(e);
			return true;
		}

		readonly IChartModel mChartModel;
	}

	public enum ChartAnimationMode
	{
		None = 0,
		Smooth = 1,
		Internal = 2
	}

}
