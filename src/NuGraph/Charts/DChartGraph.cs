using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Representations;

namespace i2.Notebook.NuGraph.Charts
{
  /// <summary>
  /// Ties an undirected DGraph to a chart model. The false passed to the base disables
  /// directedness.
  /// </summary>
  public class DChartGraph<TVertex, TEdge> : DGraph<TVertex, TEdge>, IChartGraph<TVertex, TEdge>
    where TVertex : IChartVertex
    where TEdge : IChartEdge<TVertex>
  {
    private readonly IChartModel mChartModel;

    public DChartGraph(IChartModel chartModel) : this(chartModel, false)
    {
    }

    public DChartGraph(IChartModel chartModel, bool allowParallelEdges) :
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
    /// Always reports success and ignores the base result, so callers cannot detect a rejected or
    /// duplicate add.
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
