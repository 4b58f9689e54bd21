/*
 * Declares the factory delegates and interfaces that build chart vertices from an EndModel, and
 * chart edges from a pair of vertices plus a LinkModel. Vertex, edge and graph interfaces each
 * expose their owning IChartModel. Two graph classes extend UGraph and VertexAndEdgeListGraph.
 * Each keeps the IChartModel passed at construction in a read-only field, and overrides AddVertex
 * and AddEdge to report true regardless of the base result.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;

namespace i2.Notebook.NuGraphJ.Charts
{
	public delegate TVertex ChartVertexFactory<TVertex>(EndModel endModel) where TVertex : IChartVertex;

	/// <summary>
	/// The end vertices are passed in already built, so both must exist before an edge can be
	/// created for a LinkModel.
	/// </summary>
	public delegate TEdge ChartEdgeFactory<TVertex, TEdge>(TVertex source, TVertex target, LinkModel linkModel) where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>;

	public enum ChartItemIdType
	{
		ItemIdentity = 0,
		ItemLabel = 1,
		ItemId = 2,
		SeqId = 3,
	}

	public enum CurvedLineSpline
	{
		Catmull_Rom = 0,
		Natural = 1,
	}

	public interface IChartVertexFactory<TVertex>
		where TVertex : IChartVertex
	{
		TVertex CreateVertex(EndModel endModel);
	}

	public interface IChartEdgeFactory<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{
		TEdge CreateEdge(TVertex v1, TVertex v2, LinkModel linkModel);
	}

	public interface IChartVertex : INgIdentifiable
	{
		IChartModel ChartModel { get; }
		EndModel ChartEndModel { get; }
		string Label { get; }
		bool IsSelected { get; }
	}

	public interface IChartEdge<TVertex> : IEdge<TVertex>, INgIdentifiable where TVertex : IChartVertex
	{
		IChartModel ChartModel { get; }
		LinkModel ChartLinkModel { get; }
		string Label { get; }
		bool IsSelected { get; }
	}

	public interface IChartGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{
		IChartModel ChartModel { get; }
	}

	public class UChartGraph<TVertex, TEdge> : UGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
		where TVertex : IChartVertex
		where TEdge : IChartEdge<TVertex>
	{
		public IChartModel ChartModel { get { return mChartModel; } }

		/// <summary>
		/// The one-argument form forbids parallel edges, and the first base argument is fixed to
		/// false in both constructors.
		/// </summary>
		public UChartGraph(IChartModel chartModel)
			: this(chartModel, false)
		{
		}

		public UChartGraph(IChartModel chartModel, bool allowParallelEdges)
			: base(false, allowParallelEdges)
		{
			mChartModel = chartModel;
		}

		public override bool AddVertex(TVertex v)
		{
			base.AddVertex(v);
			return true;
		}

		/// <summary>
		/// True is returned every time, so a caller cannot tell from the result whether the base
		/// accepted the edge.
		/// </summary>
		public override bool AddEdge(TEdge e)
		{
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
		/// Both capacities are forwarded to the base unchanged, with no checks made here.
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

		/// <summary>
		/// Set only by the constructors, so ChartModel never changes for the graph's lifetime.
		/// </summary>
		readonly IChartModel mChartModel;
	}
}
