using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Charts;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Graphs.Concepts;


namespace i2.Notebook.NuGraphJ.Charts
{
  /// <summary>
  /// This utility class renders a graph layout to an existing Chart instance.
  /// </summary>
  /// <typeparam name="TGraph">A chart-based graph.</typeparam>
  /// <typeparam name="TVertex">A chart-based vertex.</typeparam>
  /// <typeparam name="TEdge">A chart-based edge.</typeparam>
  public class ChartLayoutRenderer<TGraph, TVertex, TEdge> :
    RendererBase<TGraph, TVertex, TEdge>
    where TGraph : IChartGraph<TVertex, TEdge>,
                   IVertexListGraph<TVertex, TEdge>,
                   IEdgeListGraph<TVertex, TEdge>
    where TVertex : IChartVertex
    where TEdge : IChartEdge<TVertex>
  {
    /// <summary>
    /// Every chart link is indexed by id once, up front, so DrawEdge can find the link named in
    /// each label's LinkInfo. Two links with the same id would make Add throw here.
    /// </summary>
    public ChartLayoutRenderer(LNChart chart, TGraph visitedGraph)
      : base(visitedGraph)
    {
      _fitInWindow = true;
      _chart = chart;
      // The chart model comes from the graph, not from the chart passed in; the two are expected
      // to describe the same chart.
      _chartModel = visitedGraph.ChartModel;
      _findChartLinkById = new Dictionary<int, LNLink>();
      // add entries to the dictionary for each of the chart's links
      foreach (LNLink li in chart.Links[ChartItemSelectionMask.CHART_SELECT_ALL, 0])
        _findChartLinkById.Add(li.Id, li);
    }
    public LNChart Chart { get { return _chart; } }
    public IChartModel ChartModel { get { return _chartModel; } }
    /// <see cref="RendererBase{TGraph,TVertex,TEdge}.PreRender"/>
    protected override void PreRender(Layout<TVertex, TEdge> layout)
    {
      // Redraw stays suspended from PreRender until PostRender, so the moves of ends, corners and
      // labels are not painted one by one.
      _chart.SuspendRedraw();
    }
    /// <see cref="RendererBase{TGraph,TVertex,TEdge}.PostRender"/>
    protected override void PostRender(Layout<TVertex, TEdge> layout)
    {
      // Redraw is resumed before the view is fitted and then forced, so the fit and the final
      // repaint see every move.
      _chart.ResumeRedraw();
      if (_fitInWindow)
        ChartUtilities.FitBoxInView(_chart, layout.BoundingBox(), false);
      _chart.ForceRedraw();
    }
    /// <see cref="RendererBase{TGraph,TVertex,TEdge}.DrawVertex"/>
    protected override void DrawVertex(TVertex v, Layout<TVertex, TEdge> layout)
    {
      // The layout gives each vertex's centre, but Move works on the end's X,Y point. The end is
      // moved to the centre plus the offset from its extent centre to that point.
      LNEnd chartEnd = ManagedChartUtilities.GetLNEnd(_chart, v.ChartEndModel);
      NgVector offset = GetVertexPositionOffset(chartEnd);
      VertexGeometry vg = layout.Geometry(v);
      NgPoint vPos = NgPoint.Add(vg.Center, offset);
      int x = (int)vPos.X;
      int y = (int)vPos.Y;
      chartEnd.Move(x, y);
    }
    /// <summary>
    /// Returns the vector from the centre of the end's extent to its X,Y point. For example, an
    /// extent at left 100, top 40, width 30, height 20 has its centre at (115,50); with X,Y at
    /// (110,40) the offset is (-5,-10).
    /// </summary>
    NgVector GetVertexPositionOffset(LNEnd chartEnd)
    {
      int left = 0;
      int top = 0;
      int width = 0;
      int height = 0;
      chartEnd.GetExtent(ref left, ref top, ref width, ref height);
      double thisNodeCenterX = left + (width / 2.0);
      double thisNodeCenterY = top + (height / 2.0);
      double chartEndX = chartEnd.X;
      double chartEndY = chartEnd.Y;
      return new NgVector(chartEndX - thisNodeCenterX, chartEndY - thisNodeCenterY);
    }
    /// <see cref="RendererBase{TGraph,TVertex,TEdge}.DrawEdge"/>
    protected override void DrawEdge(TEdge e, Layout<TVertex, TEdge> layout)
    {
      // Edge geometry is in graph order (Vertex1 to Vertex2). The chart connection may run the
      // other way, which is checked next by comparing object identity with End1.
      EdgeGeometry eg      = layout.Geometry(e);
      LNLink chartLink     = ManagedChartUtilities.GetLNLink(_chart, e.ChartLinkModel);
      LNConnection chartConnection = chartLink.Connection;
      LNEnd chartEnd1 = ManagedChartUtilities.GetLNEnd(_chart, e.Vertex1.ChartEndModel);
      // if the link in the chart is reversed with respect to the graph edge
      // set the reversed flag
      bool isReversed = !object.ReferenceEquals(chartEnd1, chartConnection.End1);

      // add or remove dummy corners as needed so the number of corners agrees
      // with the number of control points
      int nCorners        = chartConnection.CornerCount;
      // The connection's corner count is made equal to the layout's control point count. Corners
      // are added or removed at the tail, and each one is then moved into place, so where the
      // dummies start out does not matter.
      int nControlPoints  = eg.ControlPointCount;
      if (nControlPoints > nCorners)
      {
        // add as many dummy corners as needed.
        for (int i = 0; i < nControlPoints - nCorners; ++i)
          chartConnection.AddCorner(chartConnection.CornerCount);
      }
      else if (nControlPoints < nCorners)
      {
        // remove as many dummy corners as needed.
        for (int i = 0; i < nCorners - nControlPoints; ++i)
          chartConnection.DeleteCorner(chartConnection.CornerCount-1);
      }
      // When the connection is reversed, control point i goes to corner n-1-i. With 3 points,
      // point 0 goes to corner 2.
      for (int i = 0; i < nControlPoints; ++i)
      {
        NgPoint p  = eg.GetControlPoint(i);
        int index  = (isReversed ? nControlPoints - i - 1 : i);
        LNCorner corner = chartConnection.get_Corner(index);
        corner.Move((int)p.X, (int)p.Y);
      }
      // Label positions are stored per link, because several chart links can share one connection.
      // Each LinkInfo is matched to its link through the id held in Data.
      foreach (LinkInfo li in eg.Links)
      {
        int linkPos = li.LabelSegment;
        int linkRel = li.LabelPos;
        if (isReversed)
        {
          linkPos = nControlPoints - linkPos;
          linkRel = 100 - linkRel;
        }
        // the Data property of the LinkInfo holds the id of the original
        // chart connection.  Use this to find the chart link and set
        // its label position along the connection.
        int linkId = (int)li.Data;
        // The dictionary lookup throws KeyNotFoundException if the id was not among the chart's
        // links when the renderer was built.
        LNLink chartLinkToLabel = _findChartLinkById[linkId];
        chartLinkToLabel.LabelSegment = linkPos;
        chartLinkToLabel.LabelPos = linkRel;
      }
    }
    /// <summary>
    /// Splits n dummy corners between the start and end of the corner list. The odd one goes to the
    /// end when going forwards and to the start when reversed. For example, n=5 forwards adds 2 at
    /// index 0 and 3 at the tail.
    /// </summary>
    void AddDummyCorners(int n, bool forwards, LNConnection chartConnection)
    {
      // add half the corners to the start of the corners list and
      // add the other half to the end of the list.
      // this will reduce congestion at along the connection's first segment
      // and last segments.
      int startCount = n/2;
      int endCount   = n - startCount;
      if (!forwards)
      {
        // swap for reversed order
        int tempCount = startCount;
        startCount = endCount;
        endCount = tempCount;
      }
      for (int i = 0; i < startCount; ++i)
        chartConnection.AddCorner(0);
      for (int i = 0; i < endCount; ++i)
        chartConnection.AddCorner(chartConnection.CornerCount);
    }
    /// <summary>
    /// Mirrors AddDummyCorners: n=5 forwards deletes 2 corners from the front and 3 from the back,
    /// so the middle corners are kept.
    /// </summary>
    void RemoveDummyCorners(int n, bool forwards, LNConnection chartConnection)
    {
      // remove the dummy corners by removing the corners at the list's
      // beginning and end.
      int startCount = n/2;
      int endCount   = n - startCount;
      if (!forwards)
      {
        // swap for reversed order
        int tempCount = startCount;
        startCount = endCount;
        endCount = tempCount;
      }
      for (int i = 0; i < startCount; ++i)
        chartConnection.DeleteCorner(0);
      for (int i = 0; i < endCount; ++i)
        chartConnection.DeleteCorner(chartConnection.CornerCount-1);
    }
    Interop.i2NotebookData.LNChart _chart;
    IChartModel _chartModel;
    bool _fitInWindow;
    Dictionary<int, LNLink> _findChartLinkById;
  }
}
