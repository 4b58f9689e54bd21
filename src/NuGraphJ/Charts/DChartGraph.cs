using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Representations;

namespace i2.Notebook.NuGraphJ.Charts
{
    /// <summary>
    /// Graph of the D kind whose vertices and edges come from a chart model. Both constructors
    /// pass false as the first base argument, and parallel edges are allowed only when requested.
    /// </summary>
    public class DChartGraph<TVertex, TEdge> : DGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
        where TVertex : IChartVertex
        where TEdge : IChartEdge<TVertex>
    {
        private readonly IChartModel                    mChartModel;

        public DChartGraph(IChartModel chartModel)
            : this(chartModel, false)
        {
        }

        public DChartGraph(IChartModel chartModel, bool allowParallelEdges)
            : base(false, allowParallelEdges)
        {
            mChartModel = chartModel;
        }

        public IChartModel ChartModel
        {
            get { return mChartModel; }
        }

        /// <summary>
        /// Always reports success, whatever the base call decided.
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
