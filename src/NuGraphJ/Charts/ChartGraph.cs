/*
 * Binds an HGraph of ChartVertex and ChartEdge to the chart model it was built from and passes the
 * directed flag to the base, so a chart can be deserialized into it through IChartGraph.
 */
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public class ChartGraph : HGraph<ChartVertex, ChartEdge>, IChartGraph<ChartVertex,ChartEdge>
    {
        private readonly IChartModel                    mChartModel;

        public ChartGraph(IChartModel chartModel, bool directed)
            : base(directed)
        {
            mChartModel = chartModel;
        }

        public IChartModel ChartModel
        {
            get { return mChartModel; }
        }

        /// <summary>
        /// Returns true whatever the base call reports; AddEdge does the same.
        /// </summary>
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
