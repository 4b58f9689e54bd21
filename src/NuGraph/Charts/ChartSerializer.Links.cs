using Interop.i2NotebookData;
using i2.Notebook.NuGraph.Collections;

namespace i2.Notebook.NuGraph.Charts {
	public sealed partial class ChartSerializer<TGraph, TVertex, TEdge> {

		/// <summary>
		/// One link for each edge, between the icons made for its two vertices and labelled with
		/// the edge's identity.
		/// </summary>
		void CreateChartLinks(PropertyMap<TVertex, LNEnd> chartEnds) {
			foreach (TEdge e in VisitedGraph.Edges) {
				string idString = this.mEdgeIdentities(e);
				LNLink link = Chart.CreateLink(Chart.CurrentLinkStyle,
					chartEnds[e.Vertex1], chartEnds[e.Vertex2], idString);
				LNLinkStyle linkStyle = (LNLinkStyle) link.Style;
				linkStyle.set_SubItemVisible(SubItem.SubItemLabel, ShowLinkLabels);
				link.Style = linkStyle;
				AddChartLinkAttributes(e, link);
			}
		}
	}
}
