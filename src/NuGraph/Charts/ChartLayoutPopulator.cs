/*
 * Copies the current positions and sizes of chart ends, and the corner points of chart links, into
 * a Layout with one geometry per graph vertex and edge. InternalCompute clears the layout, then
 * builds vertex geometries before edge geometries. Each vertex and edge is matched to its chart
 * item through its model. Link corners are stored in the order that runs from the edge's Vertex1.
 */
using Interop.i2NotebookData;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.Internal.Models;


namespace i2.Notebook.NuGraph.Charts {
	public sealed class ChartLayoutPopulator<
		TGraph, TVertex, TEdge> :
		AlgorithmBase<TGraph, TVertex, TEdge>
			where TGraph : IChartGraph<TVertex, TEdge>,
					IVertexListGraph<TVertex, TEdge>,
					IEdgeListGraph<TVertex, TEdge>
			where TVertex : IChartVertex
			where TEdge : IChartEdge<TVertex> {

		LNChart chart;
		IChartModel chartModel;
		Layout<TVertex, TEdge> layout;

		public LNChart Chart { get { return chart; } }

		public IChartModel ChartModel { get { return chartModel; } }

		public Layout<TVertex, TEdge> Layout { get { return layout; } }

		public ChartLayoutPopulator(
			LNChart chart, TGraph visitedGraph,
			Layout<TVertex, TEdge> layout)
			: base(visitedGraph) {

			this.chart = chart;
			this.chartModel = ManagedChartUtilities.GetChartModel(chart);
			this.layout = layout;
		}

		protected override void InternalCompute() {
			layout.Clear();
			BuildVertexGeometries();
			BuildEdgeGeometries();
		}

		void BuildVertexGeometries() {
			foreach (TVertex v in VisitedGraph.Vertices) {
				layout.AddVertex(v);
				LNEnd chartEnd =
					ManagedChartUtilities.GetLNEnd(chart, v.ChartEndModel);

				int ex = 0;
				int ey = 0;
				int ew = 0;
				int eh = 0;
				// The top-left of the extent becomes Position, and its width and height become
				// Size.
				chartEnd.GetExtent(ref ex, ref ey, ref ew, ref eh);

				Point position = new Point(ex, ey);
				Size size = new Size(ew, eh);

				VertexGeometry geometry = this.layout.Geometry(v);
				geometry.Position = position;
				geometry.Size = size;
			}
		}

		void BuildEdgeGeometries() {
			ChartUtilities.GetCurvedLines();
			foreach (TEdge e in VisitedGraph.Edges) {
				layout.AddEdge(e);
				LNLink chartLink =
					ManagedChartUtilities.GetLNLink(chart,  e.ChartLinkModel);
				LNEnd chartEnd =
					ManagedChartUtilities.GetLNEnd(chart, e.Vertex1.ChartEndModel);
				// Chart corners run from End1, so when Vertex1 is End2 each corner is inserted at
				// the front, which reverses them. For corners c0, c1, c2 the stored path becomes
				// c2, c1, c0.
				bool vertex1IsEnd1 = chartEnd == chartLink.End1;
				layout.ClearEdgePath(e);
				for(int i = 0; i < chartLink.CornerCount; i++) {
					LNCorner corner = chartLink.get_Corner(i);
					Point p = new Point(corner.X, corner.Y);
					if (vertex1IsEnd1) {
						layout.AddControlPoint(e, p);
					}
					else {
						layout.InsertControlPoint(e, 0, p);
					}
				}
			}			
		}
	}
}
