/*
 * Pairs an HGraph of a chosen directedness with a chart model, giving ToChartGraph a graph that
 * ChartDeserializer can fill. AddVertex and AddEdge always return true.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
	public class ChartGraph : HGraph<ChartVertex, ChartEdge>, IChartGraph<ChartVertex, ChartEdge> 
	{
		private readonly IChartModel mChartModel;

		public ChartGraph(IChartModel chartModel, bool directed)
			: base(directed)
		{
			this.mChartModel = chartModel;
		}

        public IChartModel ChartModel
        {
            get
            {
                return this.mChartModel;
            }
        }

		public override bool AddVertex(ChartVertex v)
		{
			base.AddVertex(v);
			return true;
		}

		public override bool AddEdge(ChartEdge e)
		{
			base.AddEdge(e);
			return true;
		}
	}
}
