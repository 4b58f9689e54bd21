/*
 * Checks moving data between i2 Notebook charts and NuGraphJ graphs and layouts. Shown ends and
 * links become graph vertices and edges, a serializer writes a graph with attribute, label,
 * selection and date handlers onto a fresh chart, and factories create or identify links. A
 * populator reads end boxes, connection corners and label placement into a Layout, a renderer
 * writes a Layout back, and a deserializer applies layout rules. Helpers place icons at fixed
 * spots and format points as space-separated "x,y" strings, so positions compare as one string.
 */
using System;
using System.Linq;
using Interop.i2NotebookData;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Charts;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Layout;
using Xunit;
using static Interop.i2NotebookData.ItemType;
using static i2.Notebook.NuGraphJ.Layout.VertexType;
using static Interop.i2NotebookData.ChartItemSelectionMask;
using ChartVertex = i2.Notebook.NuGraph.Charts.ChartVertex;
using ChartVertexFactory = i2.Notebook.NuGraph.Charts.ChartVertexFactory;
using ManagedChartUtilities = i2.Notebook.NuGraph.Charts.ManagedChartUtilities;

namespace i2.Notebook.NuGraphJ.Tests
{
    /// <summary>
    /// Membership in this xUnit collection keeps these tests from running in parallel with other
    /// classes in the same collection.
    /// </summary>
    [Collection("Curved lines setting")]
    public class NuGraphJChartTests
    {
        // One icon per name, 100 apart on y = 0; each spans (x-16,-16) to (x+16,32).
        private static LNEntity[] Icons(LNChart chart, string names)
        {
            // The Select index sets x: the first icon sits at 0, the second at 100, and so on.
            return names.Split(' ').Select((name, i) => chart.CreateIcon(chart.CurrentIconStyle, 100 * i, 0, name, name)).ToArray();
        }

        private static LNLink Link(LNChart chart, LNEnd end1, LNEnd end2, string label)
        {
            return chart.CreateLink(chart.CurrentLinkStyle, end1, end2, label);
        }

        private static EndModel Model(LNChart chart, LNEnd end)
        {
            // Finds the managed end model by wrapping the end's Id in an IntPtr and using it as
            // the key into the chart model's Ends map.
            return ManagedChartUtilities.GetChartModel(chart).Ends[new IntPtr(end.Id)];
        }

        private static ChartDeserializer<ChartGraph, ChartVertex, ChartEdge> Deserializer(LNChart chart, bool directed, bool layoutRules)
        {
            // The graph wraps the chart's model, and the deserializer creates vertices and edges
            // through factories bound to the same chart; layoutRules is passed straight through.
            var graph = new ChartGraph(ManagedChartUtilities.GetChartModel(chart), directed);
            return new ChartDeserializer<ChartGraph, ChartVertex, ChartEdge>(graph, layoutRules, new ChartVertexFactory(chart).CreateVertex, new ChartEdgeFactory(chart).CreateEdge);
        }

        private static Layout<ChartVertex, ChartEdge> Populate(LNChart chart, ChartGraph graph)
        {
            var layout = new Layout<ChartVertex, ChartEdge>();
            new ChartLayoutPopulator<ChartGraph, ChartVertex, ChartEdge>(chart, graph, layout).Compute();
            return layout;
        }

        private static void Render(LNChart chart, ChartGraph graph, Layout<ChartVertex, ChartEdge> layout)
        {
            new ChartLayoutRenderer<ChartGraph, ChartVertex, ChartEdge>(chart, graph).Render(layout);
        }

        private static VertexGeometry Box(double x, double y)
        {
            // A box with a centred reference point, a 32 by 48 extent and offset (0,-8); the
            // render tests show an end placed from Box(x, y) lands at (x, y - 8), e.g. Box(100,
            // 200) gives 100,192.
            return new VertexGeometry(ReferencePointAtCentre, new NgPoint(x, y), new NgSize(32, 48), new NgVector(0, -8));
        }

        private static EdgeGeometry Path(params double[] xy)
        {
            EdgeGeometry eg = new EdgeGeometry();
            // Reads the numbers as consecutive x,y pairs, so Path(200, 150) is one control point
            // at (200,150).
            for (int i = 0; i < xy.Length; i += 2)
                eg.AddControlPoint(new NgPoint(xy[i], xy[i + 1]));
            return eg;
        }

        private static string Xy(int count, Func<int, NgPoint> point)
        {
            // Gives "" when count is zero, which is how a link without corners shows up in
            // Corners.
            return string.Join(" ", Enumerable.Range(0, count).Select(i => point(i).X + "," + point(i).Y));
        }

        private static string Points(EdgeGeometry eg)
        {
            return Xy(eg.ControlPointCount, eg.GetControlPoint);
        }

        private static string Corners(LNConnection c)
        {
            return Xy(c.CornerCount, i => new NgPoint(c.get_Corner(i).X, c.get_Corner(i).Y));
        }

        private static string Places(LNEnd[] ends)
        {
            return Xy(ends.Length, i => new NgPoint(ends[i].X, ends[i].Y));
        }

        private static PropertyHandler<T> Handler<T>(string name, PropertyType type, T item, object value)
        {
            PropertyHandler<T> handler = new PropertyHandler<T>(name, type);
            // Sets a value for one item only, so tests can check that it lands on that item and
            // not on the others.
            handler.SetRawValue(item, value);
            return handler;
        }

        private static string Describe<TGraph>(TGraph graph)
            where TGraph : IVertexListGraph<ChartVertex, ChartEdge>, IEdgeListGraph<ChartVertex, ChartEdge>
        {
            // Format is vertex IDs, then " | ", then label:vertex1-vertex2 for each edge, e.g. "a
            // b | ab:a-b".
            return string.Join(" ", graph.Vertices.Select(v => v.ID)) + " | "
                + string.Join(" ", graph.Edges.Select(e => e.Label + ":" + e.Vertex1.ID + "-" + e.Vertex2.ID));
        }

        [Fact]
        public void ChartBecomesGraphOfShownEndsAndLinks()
        {
            LNChart chart = new LNChart();
            LNEntity[] e = Icons(chart, "a b c");
            // Hiding c removes c and also the link bc that touches it; the link marked hidden
            // below is dropped as well, so only a, b and ab remain.
            e[2].Shown = false;
            Link(chart, e[0], e[1], "ab");
            Link(chart, e[1], e[2], "bc");
            Link(chart, e[1], e[0], "hidden").Shown = false;
            ChartVertexFactory<ChartVertex> vf = new ChartVertexFactory(chart).CreateVertex;
            ChartEdgeFactory<ChartVertex, ChartEdge> ef = new ChartEdgeFactory(chart).CreateEdge;

            const string expected = "a b | ab:a-b";
            // All five conversion routes, with or without explicit factories, must produce the
            // same vertices and edges.
            Assert.Equal(expected, Describe(chart.ToChartGraph(false)));
            Assert.Equal(expected, Describe(chart.ToVertexAndEdgeListChartGraph(false, vf, ef)));
            Assert.Equal(expected, Describe(chart.ToUChartGraph(false, vf, ef)));
            Assert.Equal(expected, Describe(chart.ToDChartGraph(false, vf, ef)));
            Assert.Equal(expected, Describe(chart.ToBChartGraph(false, vf, ef)));
        }

        [Fact]
        public void GraphIsWrittenOntoChartWithHandlersWithAndWithoutLayout()
        {
            var graph = new HGraph<string, Edge<string>>(true);
            graph.AddVertex("a");
            graph.AddVertex("b");
            var ab = new Edge<string>("a", "b");
            graph.AddEdge(ab);
            var layout = new Layout<string, Edge<string>>();
            layout.AddVertex("a", Box(100, 200));
            layout.AddVertex("b", Box(300, 200));
            layout.AddEdge(ab, Path(200, 150));

            foreach (bool withLayout in new[] { false, true })
            {
                LNChart chart = new LNChart();
                LNAttributeClass colour = chart.CreateAttributeClass("Colour", AttributeType.Text, "", false, false, false);
                LNAttributeClass age = chart.CreateAttributeClass("Age", AttributeType.Number, "", false, false, false);
                LNAttributeClass rank = chart.CreateAttributeClass("Rank", AttributeType.Text, "", false, false, false);
                // Vertex IDs are the strings themselves and edge IDs join the two end names; the
                // layout is passed only in the second pass, so both paths are checked.
                var serializer = new ChartSerializer<HGraph<string, Edge<string>>, string, Edge<string>>(graph, withLayout ? layout : null, v => v, e => e.Vertex1 + e.Vertex2, chart);
                serializer.AddVertexAttributeHandler(Handler("Colour", PropertyType.AsString, "a", "red"));
                serializer.AddVertexAttributeHandler(Handler("Age", PropertyType.AsInt, "a", 7));
                serializer.AddVertexAttributeHandler(Handler("Rank", PropertyType.AsInt, "a", 7));
                serializer.VertexLabelHandler = Handler("Label", PropertyType.AsString, "a", "Alpha");
                serializer.VertexSelectionHandler = Handler("Selected", PropertyType.AsBool, "b", true);
                serializer.VertexDateTimeHandler = Handler("Time", PropertyType.AsDateTime, "b", new DateTime(2020, 1, 2));
                serializer.EdgeLabelHandler = Handler("Label", PropertyType.AsString, ab, "knows");
                serializer.EdgeSelectionHandler = Handler("Selected", PropertyType.AsBool, ab, true);
                serializer.Serialize();

                LNEntity[] ends = chart.Entities[CHART_SELECT_ALL].ToArray();
                Assert.Equal(new[] { "Alpha", "b" }, ends.Select(end => end.Label));
                // Only "a" was given a colour; "b" gets an empty string, while Age is read back as
                // the number 7 on "a".
                Assert.Equal(new object[] { "red", "" }, ends.Select(end => end.get_AttributeValue(colour)));
                Assert.Equal(7, ends[0].get_AttributeValue(age));
                Assert.Equal(new object[] { null, null }, ends.Select(end => end.get_AttributeValue(rank)));
                Assert.Equal(new[] { false, true }, ends.Select(end => end.Selected));
                Assert.Equal(new DateTime(2020, 1, 2), ends[1].DateTime);
                LNLink link = chart.Links[CHART_SELECT_ALL].Single();
                Assert.Equal(new LNEnd[] { ends[0], ends[1] }, new[] { link.End1, link.End2 });
                // The edge label is written to the link and also made visible in the link's style.
                Assert.Equal(new object[] { "knows", true, true }, new object[] { link.Label, link.Selected, ((LNLinkStyle)link.Style).get_SubItemVisible(SubItem.LinkLabelText) });
                // With the layout, each end lands at its Box centre shifted up by 8 (200 becomes
                // 192); without it, both ends stay at 0,0 and the link has no corners.
                Assert.Equal(withLayout ? "100,192 300,192" : "0,0 0,0", Places(ends));
                Assert.Equal(withLayout ? "200,150" : "", Corners(link.Connection));
            }
        }

        [Fact]
        public void EdgeFactoryMakesDirectedLabelledLinkAndIdsExistingOnes()
        {
            LNChart chart = new LNChart();
            LNEntity[] ends = Icons(chart, "a b");
            var vf = new ChartVertexFactory(chart);
            var ef = new ChartEdgeFactory(chart) { DirectedLinks = true, ShowLinkLabels = true };

            // No link exists between the two ends yet, so CreateEdge adds one and ties the edge to
            // its model; the edge is named "e1" and, with ShowLinkLabels, that name also becomes
            // the link label.
            ChartEdge e = ef.CreateEdge(vf.CreateVertex(Model(chart, ends[0])), vf.CreateVertex(Model(chart, ends[1])));

            LNLink link = chart.Links[CHART_SELECT_ALL].Single();
            Assert.Equal(link.Id, (int)e.ChartLinkModel.ItemId);
            Assert.Equal(new[] { "e1", "e1" }, new[] { e.ID, link.Label });
            Assert.Equal(ends, new[] { link.End1, link.End2 });
            LNLinkStyle style = (LNLinkStyle)link.Style;
            // DirectedLinks gives the new link an arrow at its end, and ShowLinkLabels makes the
            // label text visible.
            Assert.Equal(new object[] { ArrowStyle.End, true }, new object[] { style.ArrowStyle, style.get_SubItemVisible(SubItem.LinkLabelText) });

            var ids = new ChartEdgeFactory(chart) { EdgeIdType = ChartItemIdType.ItemId };
            // When an existing link model is passed and EdgeIdType is ItemId, the edge is named
            // "e" plus the link's Id instead of a counter name.
            Assert.Equal("e" + link.Id, ids.CreateEdge(e.Vertex1, e.Vertex2, e.ChartLinkModel).ID);
        }

        [Fact]
        public void PopulatorReadsEndsCornersAndShownLinkLabels()
        {
            LNChart chart = new LNChart();
            LNEntity[] ends = Icons(chart, "a b");
            LNLink ab = Link(chart, ends[0], ends[1], "ab");
            ab.LabelSegment = 1;
            ab.LabelPos = 40;
            Link(chart, ends[0], ends[1], "hidden").Shown = false;
            // The added corner is read back at 50,0, halfway between the icons at x 0 and 100.
            ab.Connection.AddCorner(0);
            ChartGraph graph = chart.ToChartGraph(false);

            Layout<ChartVertex, ChartEdge> layout = Populate(chart, graph);

            VertexGeometry vg = layout[graph.Vertices.First()];
            Assert.Equal(ReferencePointAtCentre, vg.VertexType);
            // The icon at (0,0) spans (-16,-16) to (16,32), so the centre is (0,8), the extent 32
            // by 48 and the offset (0,-8), which mirrors the offset Box gives the renderer.
            Assert.Equal(new[] { 0.0, 8.0, 32.0, 48.0, 0.0, -8.0 }, new[] { vg.Center.X, vg.Center.Y, vg.Extent.Width, vg.Extent.Height, vg.Offset.X, vg.Offset.Y });
            EdgeGeometry eg = layout[graph.Edges.Single()];
            Assert.Equal("50,0", Points(eg));
            Assert.Equal(20, eg.LinkFanOut);
            LinkInfo li = eg.Links.Single();
            // Only the shown link "ab" gets a LinkInfo; its Data holds the link Id, and the label
            // segment and position set above are copied unchanged.
            Assert.Equal(new object[] { true, 1, 40, ab.Id }, new[] { li.HasLabel, li.LabelSegment, li.LabelPos, li.Data });
        }

        [Fact]
        public void RendererMovesEndsCornersAndLabels()
        {
            LNChart chart = new LNChart();
            LNEntity[] ends = Icons(chart, "a b");
            LNLink ab = Link(chart, ends[0], ends[1], "ab");
            ChartGraph graph = chart.ToChartGraph(false);
            var layout = new Layout<ChartVertex, ChartEdge>();
            layout.AddVertex(graph.Vertices.First(), Box(200, 300));
            layout.AddVertex(graph.Vertices.Last(), Box(400, 300));
            EdgeGeometry eg = Path(300, 250);
            eg.AddLink(new LinkInfo(true, 1, 30, 0, ab.Id));
            layout.AddEdge(graph.Edges.Single(), eg);

            Render(chart, graph, layout);

            // Each end is placed at its Box centre moved by the -8 offset: 300 becomes 292.
            Assert.Equal("200,292 400,292", Places(ends));
            Assert.Equal("300,250", Corners(ab.Connection));
            Assert.Equal(new[] { 1, 30 }, new[] { ab.LabelSegment, ab.LabelPos });
            // After rendering, redraw is no longer suspended and the chart has redrawn exactly
            // once.
            Assert.Equal(new object[] { false, 1 }, new object[] { chart.RedrawSuspended, chart.RedrawCount });
        }

        /// <summary>
        /// Text ends with ItemEnd keep a centred reference point when centred or below, and switch
        /// to a centred-Y point otherwise; AtRight doubles the offset to -16, and plain text with
        /// no ItemEnd has zero offset.
        /// </summary>
        [Theory]
        [InlineData(ItemText | ItemAtCentre | ItemEnd, ReferencePointAtCentre, -8)]
        [InlineData(ItemText | ItemAtLeft | ItemEnd, ReferencePointAtCentreY, -8)]
        [InlineData(ItemText | ItemEas | ItemEnd, ReferencePointAtCentreY, -8)]
        [InlineData(ItemText | ItemBelow | ItemEnd, ReferencePointAtCentre, -8)]
        [InlineData(ItemText | ItemAtRight | ItemEnd, ReferencePointAtCentreY, -16)]
        [InlineData(ItemText | ItemAbove | ItemEnd, ReferencePointAtCentreY, -8)]
        [InlineData(ItemText, ReferencePointAtCentre, 0)]
        public void PopulatorPlacesReferencePointOfTextEndsByKind(ItemType kind, VertexType vertexType, double offsetY)
        {
            LNChart chart = new LNChart();
            Icons(chart, "t")[0].ItemType = kind;
            ChartGraph graph = chart.ToChartGraph(false);

            VertexGeometry vg = Populate(chart, graph)[graph.Vertices.Single()];

            Assert.Equal(vertexType, vg.VertexType);
            Assert.Equal(new[] { 0.0, 8.0, 0.0, offsetY }, new[] { vg.Center.X, vg.Center.Y, vg.Offset.X, vg.Offset.Y });
        }

        [Fact]
        public void EdgeAgainstItsConnectionGetsAndGivesCornersInItsOwnOrder()
        {
            LNChart chart = new LNChart();
            LNEntity[] ends = Icons(chart, "a b");
            LNLink ab = Link(chart, ends[0], ends[1], "ab");
            // Hiding ab leaves ba as the only shown link, so the single graph edge runs b to a,
            // while the corners are set through ab's connection.
            Link(chart, ends[1], ends[0], "ba");
            ab.Shown = false;
            LNConnection connection = ab.Connection;
            connection.AddCorner(0);
            connection.AddCorner(0);
            connection.get_Corner(0).Move(50, 10);
            connection.get_Corner(1).Move(150, 20);
            ChartGraph graph = chart.ToChartGraph(false);
            ChartEdge e = graph.Edges.Single();
            Assert.Equal("b", e.Vertex1.ID);

            Layout<ChartVertex, ChartEdge> layout = Populate(chart, graph);
            // Corners stored in the connection order 50,10 then 150,20 come back reversed to
            // follow the edge's b-to-a direction.
            Assert.Equal("150,20 50,10", Points(layout[e]));

            layout.AddEdge(e, Path(170, 30, 100, 60, 30, 40));
            // Rendering reverses the path again, so the connection ends up with the corners in its
            // own a-to-b order.
            Render(chart, graph, layout);
            Assert.Equal("30,40 100,60 170,30", Corners(connection));
        }

        [Fact]
        public void LabelPlacesSurvivePopulateAndRenderIncludingReversedLink()
        {
            LNChart chart = new LNChart();
            LNEntity[] ends = Icons(chart, "a b");
            LNLink ab = Link(chart, ends[0], ends[1], "ab");
            LNLink ba = Link(chart, ends[1], ends[0], "ba");
            ab.Connection.AddCorner(0);
            ab.Connection.AddCorner(1);
            ab.LabelSegment = 0;
            ab.LabelPos = 25;
            ba.LabelSegment = 2;
            ba.LabelPos = 80;
            ChartGraph graph = chart.ToChartGraph(false);

            // A round trip through populate and render must keep every label place, including
            // ba's, which runs against the connection's direction, as well as the corners and end
            // positions.
            Render(chart, graph, Populate(chart, graph));

            Assert.Equal(new[] { 0, 25, 2, 80 }, new[] { ab.LabelSegment, ab.LabelPos, ba.LabelSegment, ba.LabelPos });
            Assert.Equal("50,0 75,0", Corners(ab.Connection));
            Assert.Equal("0,0 100,0", Places(ends));
        }

        [Fact]
        public void LayoutRulesAvoidEllipseAvoidEndsAndTheirNeighboursAndReadAttributes()
        {
            LNChart chart = new LNChart();
            LNAttributeClass rank = chart.CreateAttributeClass("Rank", AttributeType.Number, "", false, false, false);
            LNEntity[] e = Icons(chart, "a b c d f g");
            // The EllipseAvoid end b and its neighbour a end up in AvoidItems; g is also
            // EllipseAvoid but is hidden, so it adds nothing there.
            Model(chart, e[1]).Representation = Representation.EllipseAvoid;
            Model(chart, e[5]).Representation = Representation.EllipseAvoid;
            // c, marked ordered, is missing from the resulting graph along with its link cd.
            Model(chart, e[2]).IsOrdered = true;
            e[5].Shown = false;
            e[3].set_AttributeValue(rank, 2.5);
            Link(chart, e[0], e[1], "ab");
            Link(chart, e[3], e[1], "db").Shown = false;
            Link(chart, e[4], e[5], "fg");
            Link(chart, e[2], e[3], "cd");
            Link(chart, e[3], e[4], "df1");
            Link(chart, e[3], e[4], "df2");
            var deserializer = Deserializer(chart, false, true);
            var ranks = new PropertyHandler<ChartVertex>("Rank", PropertyType.Real);
            deserializer.AddVertexAttributeHandler(ranks);

            deserializer.Deserialize();

            Assert.Equal(new[] { "a", "b" }, deserializer.AvoidItems.Select(m => m.Label));
            // Only d and f remain, joined by a single edge even though two links df1 and df2
            // connect them.
            Assert.Equal("d f | df1:d-f", Describe(deserializer.VisitedGraph));
            object value;
            // d reads back its Rank of 2.5; f, which has no Rank value, reads back 0.0 and not
            // null.
            Assert.Equal(new object[] { 2.5, 0.0 }, deserializer.VisitedGraph.Vertices.Select(v => ranks.TryGetRawValue(v, out value) ? value : null));
        }

        /// <summary>
        /// Adds the link ab, then asks a directed edge factory for an edge from b to a; the test at
        /// 453 shows this creates a second link, "e1", running from b to a.
        /// </summary>
        private static ChartEdge DirectedEdgeFromBToA(LNChart chart)
        {
            LNEntity[] ends = Icons(chart, "a b");
            Link(chart, ends[0], ends[1], "ab");
            var vf = new ChartVertexFactory(chart);
            var ef = new ChartEdgeFactory(chart) { DirectedLinks = true };
            return ef.CreateEdge(vf.CreateVertex(Model(chart, ends[1])), vf.CreateVertex(Model(chart, ends[0])));
        }

        [Fact]
        public void DirectedEdgeOnReversedConnectionReadsBackTheSameWay()
        {
            LNChart chart = new LNChart();
            DirectedEdgeFromBToA(chart);
            var deserializer = Deserializer(chart, true, false);
            // With reversal edges enabled on a directed graph, both the a-to-b link and the b-to-a
            // link come back as separate edges.
            deserializer.CreateDirectedReversalEdges = true;

            deserializer.Deserialize();

            Assert.Equal("a b | ab:a-b e1:b-a", Describe(deserializer.VisitedGraph));
        }
    }
}
