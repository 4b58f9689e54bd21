/*
 * Ties a BGraph of chart vertices and edges to the chart model it is built from, so code holding
 * an IChartGraph can reach that model through ChartModel. The one-argument constructor passes
 * allowParallelEdges as false, and the base's first constructor argument is always false.
 */
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Layout;

namespace i2.Notebook.NuGraphJ.Charts
{
    public class BChartGraph<TVertex, TEdge> : BGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
        where TVertex : IChartVertex
        where TEdge : IChartEdge<TVertex>
    {
        private readonly IChartModel                    mChartModel;

        public BChartGraph(IChartModel chartModel)
            : this(chartModel, false)
        {
        }

        public BChartGraph(IChartModel chartModel, bool allowParallelEdges)
            : base(false, allowParallelEdges)
        {
            mChartModel = chartModel;
        }

        public IChartModel ChartModel
        {
            get { return mChartModel; }
        }

        /// <summary>
        /// Returns true whatever the base call reports; AddEdge below does the same.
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
