/*
 * Ties a DirectedGraph to a chart model that callers can read back through ChartModel. Parallel
 * edges are off unless the two-argument constructor asks for them. The first base argument is
 * passed as false.
 */
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
  public class DirectedChartGraph<TVertex, TEdge> : DirectedGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
    where TVertex : IChartVertex
    where TEdge : IChartEdge<TVertex>
  {
    private readonly IChartModel mChartModel;

    public DirectedChartGraph(IChartModel chartModel) : this(chartModel, false)
    {
    }

    public DirectedChartGraph(IChartModel chartModel, bool allowParallelEdges) :
      base(false, allowParallelEdges)
    {
      mChartModel = chartModel;
    }

    /// <summary>
    /// Gets the chart model for the chart this graph is associated with.
    /// </summary>
    /// <value>The chart model.</value>
    public IChartModel ChartModel
    {
      get { return mChartModel; }
    }

    /// <summary>
    /// This returns true whatever the base method reports, so callers cannot learn from it whether
    /// anything was added.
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
