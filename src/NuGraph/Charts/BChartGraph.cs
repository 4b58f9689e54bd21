/*
 * Pairs a BGraph with the chart model it was read from, so a ChartDeserializer can get that model
 * back from the graph. Its AddVertex and AddEdge overrides call the base but always report
 * success.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
	public class BChartGraph<TVertex, TEdge> : BGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge> 
		where TVertex : IChartVertex where TEdge : IChartEdge<TVertex> 
	{
		private readonly IChartModel mChartModel;

		public BChartGraph(IChartModel chartModel)
			: this(chartModel, false)
		{
		}

		public BChartGraph(IChartModel chartModel, bool allowParallelEdges)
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
		/// The base call's result is not passed on, so callers always see true, as in AddEdge
		/// below.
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
