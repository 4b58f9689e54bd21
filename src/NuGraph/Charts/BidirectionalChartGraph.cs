/*
 * Pairs a BidirectionalGraph with the chart model it was read from, so a ChartDeserializer can get
 * that model from the graph. Its AddVertex and AddEdge overrides call the base and then always
 * return true.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
	public class BidirectionalChartGraph<TVertex, TEdge> : BidirectionalGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge> 
		where TVertex : IChartVertex where TEdge : IChartEdge<TVertex> 
	{
		private readonly IChartModel mChartModel;

		public BidirectionalChartGraph(IChartModel chartModel)
			: this(chartModel, false)
		{
		}

		public BidirectionalChartGraph(IChartModel chartModel, bool allowParallelEdges)
			: base(false, allowParallelEdges)
		{
			this.mChartModel = chartModel;
		}

        public IChartModel ChartModel
        {
            get
            {
                return mChartModel;
            }
        }

		/// <summary>
		/// The base result is dropped, so callers always see true, and AddEdge below does the same.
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
	}
}
