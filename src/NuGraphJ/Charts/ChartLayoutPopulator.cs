using System;
using System.Linq;
using Interop.i2NotebookData;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.Internal.Models;
using i2.Notebook.Internal.Collections;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public sealed class ChartLayoutPopulator<TGraph,TVertex,TEdge> : GraphAlgorithmBase<TGraph,TVertex,TEdge>
        where TGraph : IChartGraph<TVertex,TEdge>, IVertexListGraph<TVertex,TEdge>, IEdgeListGraph<TVertex,TEdge>
        where TVertex : IChartVertex
        where TEdge : IChartEdge<TVertex>
    {
        private LNChart                         _chart;
        private IChartModel                     _chartModel;
        private Layout<TVertex, TEdge>          _layout;

        public LNChart Chart { get { return _chart; } }

        public IChartModel ChartModel { get { return _chartModel; } }

        public Layout<TVertex, TEdge> Layout { get { return _layout; } }

        public ChartLayoutPopulator(LNChart chart, TGraph visitedGraph, Layout<TVertex, TEdge> layout)
            : this(chart, visitedGraph, layout, NgCancellationToken.None)
        {
        }

        public ChartLayoutPopulator(LNChart chart, TGraph visitedGraph, Layout<TVertex, TEdge> layout, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            _chart = chart;
            _chartModel = ManagedChartUtilities.GetChartModel(chart);
            _layout = layout;
        }

        /// <summary>
        /// The layout is cleared first so that recomputing replaces all earlier geometry. Vertices
        /// are added before edges.
        /// </summary>
        protected override void InternalCompute()
        {
            // Clear the layout.
            _layout.Clear();

            // Iterate the vertices and create the VertexGeometry objects.
            BuildVertexGeometries();

            // Iterate the edges and create the EdgeGeometries for each one.
            BuildEdgeGeometries();
        }

        private void BuildVertexGeometries()
        {
            TGraph g = VisitedGraph;
            foreach (TVertex v in g.Vertices)
            {
                // Find the LNEnd
                LNEnd end = ManagedChartUtilities.GetLNEnd(_chart, v.ChartEndModel);

                // Get the extent
                int x = end.X;
                int y = end.Y;
                int ex = 0;
                int ey = 0;
                int cx = 0;
                int cy = 0;
                // GetExtent returns the origin in ex and ey and the size in cx and cy. The item
                // position (x, y) is a separate reference point.
                end.GetExtent(ref ex, ref ey, ref cx, ref cy);

                // Copy the values into doubles.
                double cX = x;
                double cY = y;
                double eX = ex;
                double eY = ey;
                double cCx = cx;
                double cCy = cy;

                // Create the extent size.
                NgSize extent = new NgSize(cCx, cCy);

                // Calculate the centre point
                NgPoint pntC = new NgPoint(eX + (cCx / 2), eY + (cCy / 2));

                // Create the vertex geometry type and base offset.
                VertexType vertexType = VertexType.ReferencePointAtCentre;
                NgVector offset = new NgVector();

                ItemType itype = end.ItemType;
                // Exact flag combinations are tested in a fixed order, and the first match wins.
                // Items matching none of them keep a zero offset and a centre reference point.
                if ((itype & (ItemType.ItemText | ItemType.ItemAtCentre | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemAtCentre | ItemType.ItemEnd))
                {
                    // Nominally the base offset is center of c.
                    offset = new NgVector(cX - pntC.X, cY - pntC.Y);
                    vertexType = VertexType.ReferencePointAtCentre;
                }
				else if ((itype & (ItemType.ItemText | ItemType.ItemAtLeft | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemAtLeft | ItemType.ItemEnd))
				{
					// Nominally the base offset is centre of c.y, origin x and y.
					offset = new NgVector(0.0, cY - pntC.Y);
					vertexType = VertexType.ReferencePointAtCentreY;
				}
				else if ((itype & (ItemType.ItemText | ItemType.ItemEas | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemEas | ItemType.ItemEnd))
				{
					// Nominally the base offset is centre of c.
					offset = new NgVector(cX - pntC.X, cY - pntC.Y);
					vertexType = VertexType.ReferencePointAtCentreY;
				}
            	else if ((itype & (ItemType.ItemText | ItemType.ItemBelow | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemBelow | ItemType.ItemEnd))
            	{
            		// Nominally the base offset is centre of c.
            		offset = new NgVector(cX - pntC.X, cY - pntC.Y);
            		vertexType = VertexType.ReferencePointAtCentre;
            	}
            	else if ((itype & (ItemType.ItemText | ItemType.ItemAtRight | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemAtRight | ItemType.ItemEnd))
            	{
            		// Nominally the base offset is c.x and midway between c.y and the extent origin y.
            		double midY = 0.5 * (cY + eY);
            		offset = new NgVector(cX - pntC.X, midY - pntC.Y);
            		vertexType = VertexType.ReferencePointAtCentreY;
            	}
            	else if ((itype & (ItemType.ItemText | ItemType.ItemAbove | ItemType.ItemEnd)) == (ItemType.ItemText | ItemType.ItemAbove | ItemType.ItemEnd))
            	{
            		// Nominally the base offset is centre of c.
            		offset = new NgVector(cX - pntC.X, cY - pntC.Y);
            		vertexType = VertexType.ReferencePointAtCentreY;
            	}
            	else if ((itype & (ItemType.ItemIcon | ItemType.ItemEnd)) == (ItemType.ItemIcon | ItemType.ItemEnd))
            	{
            		// Nominally the base offset is centre of c.
            		offset = new NgVector(cX - pntC.X, cY - pntC.Y);
            		vertexType = VertexType.ReferencePointAtCentre;
            	}

            	// Create the VertexGeometry object and add to layout.
                VertexGeometry vg = new VertexGeometry(vertexType, pntC, extent, offset);
                _layout.AddVertex(v, vg);
            }
        }

        private void BuildEdgeGeometries()
        {
        	ChartUtilities.GetCurvedLines();

            TGraph g = VisitedGraph;
            foreach (TEdge e in g.Edges)
            {
                // Create the EdgeGeometry.
                EdgeGeometry edgeGeometry = new EdgeGeometry();

                // Find the LNConnection in the chart.
                LNConnection conn = ManagedChartUtilities.GetLNConnection(_chart, e.ChartLinkModel);

                // Get the corners and make them available to the edge geometry.
                for (int pc = 0; pc < conn.CornerCount; ++pc)
                {
                    LNCorner corner = conn.get_Corner(pc);
                    NgPoint pntC = new NgPoint(corner.X, corner.Y);
                    edgeGeometry.AddControlPoint(pntC);
                }

                // Set the link fan-out.
                LNConnectionStyle connStyle = conn.Style;
                edgeGeometry.LinkFanOut = connStyle.FanOut;

                // Now add the links as linkInfo types.
                foreach (LNLink l in conn.Links)
                {
                    if (l.Visible)
                    {
                        // Only visible links are recorded. The first argument says whether the
                        // link has a label.
                        LinkInfo linkInfo = new LinkInfo(l.Label.Length > 0, l.LabelSegment, l.LabelPos, l.Offset, l.Id);
                        edgeGeometry.AddLink(linkInfo);
                    }
                }

                // Get the LNEnd for the Vertex1 of e.
                LNEnd e1 = ManagedChartUtilities.GetLNEnd(_chart, e.Vertex1.ChartEndModel);

                // If the edge runs opposite to the connection, the geometry needs to be reversed.
                bool actualMatchesConnectionFrom = object.ReferenceEquals(e1, conn.End1);
                if (!actualMatchesConnectionFrom)
                {
                    // Current actual gEdge is backwards.
                    edgeGeometry.Reverse();
                }

                // Link the edge to the geometry.
                _layout.AddEdge(e, edgeGeometry);
            }
        }
    }
}
