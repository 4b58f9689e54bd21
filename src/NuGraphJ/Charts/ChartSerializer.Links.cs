using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.NuGraphJ.Layout;

namespace i2.Notebook.NuGraphJ.Charts
{
  public sealed partial class ChartSerializer<TGraph, TVertex, TEdge>
  {
    /// <summary>
    /// Creates a chart link for each edge between the ends of its two vertices, labelled with
    /// the edge's identity, and draws it at its computed geometry where there is a layout.
    /// </summary>
    void CreateChartLinks(Dictionary<TVertex, LNEnd> vChartEnd)
    {
      Layout<TVertex, TEdge> layout = this.VisitedLayout;
      foreach (TEdge e in this.VisitedGraph.Edges)
      {
        string identity = mEdgeIdentities(e);
        LNEnd chartEnd1 = vChartEnd[e.Vertex1];
        LNLink chartLink = this.Chart.CreateLink(this.Chart.CurrentLinkStyle, chartEnd1, vChartEnd[e.Vertex2], identity);
        LNLinkStyle linkStyle = (LNLinkStyle)chartLink.Style;
        linkStyle.set_SubItemVisible(SubItem.LinkLabelText, ShowLinkLabels);
        chartLink.Style = linkStyle;
        AddChartLinkAttributes(e, chartLink);
        if (layout != null)
          DrawLNLink(chartLink, chartEnd1, layout[e]);
        if (mEdgeLabelHandler != null)
        {
          object value = null;
          mEdgeLabelHandler.TryGetRawValue(e, out value);
          // A null or empty label leaves the link labelled by its identity.
          if (value != null && (string)value != "")
            chartLink.Label = (string)value;
        }
        if (mEdgeSelectionHandler != null)
        {
          object value = null;
          mEdgeSelectionHandler.TryGetRawValue(e, out value);
          chartLink.Selected = (bool)value;
        }
        if (mEdgeDateTimeHandler != null)
        {
          object value = null;
          mEdgeDateTimeHandler.TryGetRawValue(e, out value);
          chartLink.DateTime = (System.DateTime)value;
        }
      }
    }
  }
}
