/*
 * Writes a computed Layout back onto a chart. PreRender suspends redraw and PostRender resumes it.
 * PostRender then fits the layout's bounding box into view when fitInWindow is set, as the
 * constructor does, and forces a redraw. Each vertex is moved so the top-left of its extent lands
 * on the geometry's Position. Each link gets as many corners as its edge has control points, and
 * they are placed in the chart's End1-to-End2 order.
 */
using Interop.i2NotebookData;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Layout.Algorithms;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.Internal.Models;


namespace i2.Notebook.NuGraph.Charts {
	public class ChartLayoutRenderer<
		TGraph, TVertex, TEdge, TLayoutAlgorithm> :
		RendererBase<TGraph, TVertex, TEdge, TLayoutAlgorithm>
			where TGraph : IChartGraph<TVertex, TEdge>,
					IVertexListGraph<TVertex, TEdge>,
					IEdgeListGraph<TVertex, TEdge>
			where TVertex : IChartVertex
			where TEdge : IChartEdge<TVertex>
			where TLayoutAlgorithm : LayoutAlgorithmBase<TGraph, TVertex, TEdge> {

		const int IconItemKinds = 35;
		const int NoteItemKinds = 67;
		const int AssociationItemKinds = 2051;
		const int LinkItemKinds = 515;

		LNChart chart;
		IChartModel chartModel;

		bool fitInWindow = false;

		public ChartLayoutRenderer(LNChart chart, TLayoutAlgorithm algorithm)
			: base(algorithm) {

			this.chart = chart;
			this.chartModel = ManagedChartUtilities.GetChartModel(chart);
			this.fitInWindow = true;
		}

		public LNChart Chart { get { return chart; } }

		public IChartModel ChartModel { get { return chartModel; } }

		protected override void PreRender(Layout<TVertex, TEdge> layout) {
			chart.SuspendRedraw();
		}

		protected override void PostRender(Layout<TVertex, TEdge> layout) {
			chart.ResumeRedraw();
			if (fitInWindow) {
				ChartUtilities.FitBoxInView(chart, layout.BoundingBox(), false);
			}
				chart.ForceRedraw();
		}

		protected override void DrawVertex(
			TVertex v, Layout<TVertex, TEdge> layout) {

			LNEnd chartEnd =
				ManagedChartUtilities.GetLNEnd(chart, v.ChartEndModel);

			VertexGeometry geometry = layout.Geometry(v);
			Point position = geometry.Position;
			Point center = geometry.Center;
			Size size = geometry.Size;

			int x = (int) center.X;
			int y = (int) center.Y;

			if (((int) chartEnd.ItemType & IconItemKinds) == IconItemKinds) {
				x = (int) center.X;
				y = (int) center.Y;
            } 
            else if (((int) chartEnd.ItemType & NoteItemKinds) == NoteItemKinds) {
				x = (int) position.X;
				y = (int) position.Y;
            }
            else if (((int) chartEnd.ItemType & AssociationItemKinds) == AssociationItemKinds) {
				x = (int) center.X;
				y = (int) (position.Y + size.Height);
            }
			else if (((int) chartEnd.ItemType & LinkItemKinds) == LinkItemKinds) {
				x = (int) center.X;
				y = (int) position.Y;
            }

			int dx = 0;
			int dy = 0;
			// The delta is the offset from the extent's top-left to the item's X,Y. Adding it to
			// Position keeps that offset, so the extent's top-left lands on Position. For X=50 and
			// an extent x of 30, dx is 20, and a Position.X of 100 gives 120.
			GetNodeDelta(chartEnd, out dx, out dy);

			x = (int) position.X + dx;
			y = (int) position.Y + dy;

            chartEnd.Move(x, y);

		}

        private void GetNodeDelta(
			LNEnd chartEnd, out int dx, out int dy) {

			int cx = chartEnd.X;
			int cy = chartEnd.Y;

            int ex = 0;
			int ey = 0;
			int ew = 0;
			int eh = 0;

			chartEnd.GetExtent(ref ex, ref ey, ref ew, ref eh);

			dx = cx - ex;
			dy = cy - ey;
		}

		protected override void DrawEdge(
			TEdge e, Layout<TVertex, TEdge> layout) {

			EdgeGeometry geometry = layout.Geometry(e);
			LNLink chartLink =
				ManagedChartUtilities.GetLNLink(chart, e.ChartLinkModel);
            LNConnection conn = chartLink.Connection;

            int totalCorners = conn.CornerCount;
            int layoutCorners = geometry.ControlPointCount;

            // Corners are added or deleted at index 0 until the connection's count equals the
            // layout's count. For 3 control points and 5 corners, 2 are deleted. The loop below
            // moves every remaining corner, so it does not matter which ones were added or
            // deleted.
            if (layoutCorners > totalCorners) {
	            for (int i = 0; i < layoutCorners - totalCorners; i++) { 
		            conn.AddCorner(0);
	            }
            }
            else if (layoutCorners < totalCorners) {
	            for (int i = 0; i < totalCorners - layoutCorners; i++) { 
		            conn.DeleteCorner(0);
	            }
            }

			LNEnd chartEnd =
				ManagedChartUtilities.GetLNEnd(chart, e.Vertex1.ChartEndModel);

            bool vertex1IsEnd1 = chartEnd == conn.End1;

			for(int i = 0; i < layoutCorners; i++) {
				Point p = geometry.GetControlPoint(i);
				// Control points run from Vertex1, which is the reverse of the chart's order when
				// Vertex1 is End2. With 3 points, point 0 goes to corner 2, undoing the reversal
				// made by ChartLayoutPopulator.
				int cornerIndex = vertex1IsEnd1 ? i : layoutCorners - i - 1;
				LNCorner chartCorner = conn.get_Corner(cornerIndex);
				chartCorner.Move((int) p.X, (int) p.Y);
			}
		}
	}
}
