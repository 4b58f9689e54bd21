/*
 * Tests the bridge between in-memory LNChart objects and graphs. They read charts into graphs with
 * ToChartGraph and ChartDeserializer, and write graphs back with ChartSerializer and the vertex
 * and edge factories. Layout is tested by filling a Layout from the chart with
 * ChartLayoutPopulator, running CircleLayout, and drawing the result with ChartLayoutRenderer or
 * ChartLayoutHelper. Private helpers build icons and links, then flatten results into text (Shape,
 * P, Path, Corners, TopLeft), so each assertion compares one readable string. CircleLayout puts
 * icons at fixed points, so tests can predict every top-left corner with Target.
 */
using System;
using System.Globalization;
using System.Linq;

using Interop.i2NotebookData;

using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Charts;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Layout.Algorithms;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Serialization;
using Xunit;

namespace i2.Notebook.NuGraph.Tests
{
	/// <summary>
	/// The caller's layout algorithm: icons on a circle round the origin, reached in two steps, each
	/// link straight or bent once at the origin.
	/// </summary>
	internal sealed class CircleLayout : LayoutAlgorithmBase<ChartGraph, ChartVertex, ChartEdge>
	{
		/// <summary>
		/// The final radius. The first step places icons at half of it and the second at all of it.
		/// </summary>
		public const double Radius = 200;

		public CircleLayout(ChartGraph graph)
			: base(graph)
		{
		}

		public bool Bend { get; set; }

		/// <summary>
		/// Gives point i of n evenly spaced points round the origin, with each coordinate rounded
		/// to a whole number. For example, i=1, n=3 and radius 200 give an angle of 2π/3, cos −0.5
		/// and sin about 0.866, so the point is −100,173. Tests call it with the same n and radius
		/// to predict where each icon lands.
		/// </summary>
		public static Point Target(int i, int n, double radius)
		{
			var angle = 2 * Math.PI * i / n;
			return new Point(Math.Round(radius * Math.Cos(angle)), Math.Round(radius * Math.Sin(angle)));
		}

		/// <summary>
		/// Runs two iterations and raises OnIterationEnded after each, so an animating caller sees
		/// a frame at radius 100 and then the final one at 200. Vertices take indexes in the
		/// graph's enumeration order, and the tests compare that order with the order of
		/// GetChartEnds.
		/// </summary>
		protected override void InternalCompute()
		{
			for (var step = 1; step <= 2; step++)
			{
				var i = 0;
				foreach (var v in VisitedGraph.Vertices)
				{
					Layout.Geometry(v).Position = Target(i++, VisitedGraph.VertexCount, Radius * step / 2);
				}
				OnIterationEnded();
			}
			// Clears every edge path. With Bend, each edge gets exactly one control point at 0,0;
			// without it, each edge has none, and the chart link loses all its corners when the
			// layout is drawn.
			foreach (var e in VisitedGraph.Edges)
			{
				Layout.ClearEdgePath(e);
				if (Bend)
				{
					Layout.AddControlPoint(e, new Point(0, 0));
				}
			}
		}
	}

	/// <summary>
	/// Puts this class in the xUnit collection named for the curved-lines setting, because one test
	/// changes ChartUtilities options whose getters take no chart.
	/// </summary>
	[Collection("Curved lines setting")]
	public class NuGraphChartTests
	{
		/// <summary>
		/// Creates an icon in the chart's current icon style at x,y. The label is passed both as
		/// the label and as the identity, which are the two text arguments of CreateIcon (see "Ann"
		/// and "ID-A" in the id-type test).
		/// </summary>
		private static LNEntity Icon(LNChart chart, string label, int x = 0, int y = 0)
		{
			return chart.CreateIcon(chart.CurrentIconStyle, x, y, label, label);
		}

		/// <summary>
		/// The argument order fixes the link's End1 and End2. That order decides arrow direction,
		/// reversal edges and how label midpoints are measured.
		/// </summary>
		private static LNLink Link(LNChart chart, LNEnd end1, LNEnd end2, string label = "")
		{
			return chart.CreateLink(chart.CurrentLinkStyle, end1, end2, label);
		}

		/// <summary>
		/// Finds the managed EndModel by the end's Id, so tests can set Representation and
		/// IsOrdered, which only the model carries.
		/// </summary>
		private static EndModel Model(LNEnd end)
		{
			return ManagedChartUtilities.GetChartModel(end.Chart).Ends[new IntPtr(end.Id)];
		}

		/// <summary>
		/// Builds a deserializer over a new ChartGraph for the chart, using default factories
		/// unless some are given. Tests can pass factories whose VertexIdType and EdgeIdType are
		/// already set. Nothing is read until Deserialize is called.
		/// </summary>
		private static ChartDeserializer<ChartGraph, ChartVertex, ChartEdge> Reader(LNChart chart, bool directed, bool layoutRules = false,
			ChartVertexFactory vertices = null, ChartEdgeFactory edges = null)
		{
			var graph = new ChartGraph(ManagedChartUtilities.GetChartModel(chart), directed);
			return new ChartDeserializer<ChartGraph, ChartVertex, ChartEdge>(graph, layoutRules,
				(vertices ?? new ChartVertexFactory(chart)).CreateVertex, (edges ?? new ChartEdgeFactory(chart)).CreateEdge);
		}

		/// <summary>
		/// "a b|a-b": the vertex labels, then each edge from Vertex1 to Vertex2.
		/// </summary>
		private static string Shape<TGraph>(TGraph g) where TGraph : IVertexListGraph<ChartVertex, ChartEdge>, IEdgeListGraph<ChartVertex, ChartEdge>
		{
			// The text gives each edge's direction from Vertex1 to Vertex2, so reversal tests can
			// show which way an edge was made.
			return string.Join(" ", g.Vertices.Select(v => v.Label)) + "|" + string.Join(" ", g.Edges.Select(e => e.Vertex1.Label + "-" + e.Vertex2.Label));
		}

		/// <summary>
		/// Uses the invariant culture so the text is the same under any locale; 34 and 44 give
		/// "34,44".
		/// </summary>
		private static string P(double x, double y)
		{
			return x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gives the control points of an edge geometry in order, or an empty string when there are
		/// none.
		/// </summary>
		private static string Path(EdgeGeometry g)
		{
			return string.Join(" ", Enumerable.Range(0, g.ControlPointCount).Select(i => P(g.GetControlPoint(i).X, g.GetControlPoint(i).Y)));
		}

		/// <summary>
		/// Gives a chart connection's corners in the connection's own order, in the same format as
		/// Path, so read and drawn paths can be compared.
		/// </summary>
		private static string Corners(LNConnection c)
		{
			return string.Join(" ", Enumerable.Range(0, c.CornerCount).Select(i => P(c.get_Corner(i).X, c.get_Corner(i).Y)));
		}

		/// <summary>
		/// GetExtent fills position and size through ref parameters, and only x and y are returned.
		/// The populator test shows an icon created at 50,60 with extent 34,44 and size 32 by 48.
		/// </summary>
		private static string TopLeft(LNEnd end)
		{
			int x = 0, y = 0, w = 0, h = 0;
			end.GetExtent(ref x, ref y, ref w, ref h);
			return P(x, y);
		}

		/// <summary>
		/// Returns the raw value the handler holds for the item, or null when TryGetRawValue finds
		/// none, so "no value" can be compared as null.
		/// </summary>
		private static object Value<T>(PropertyHandler<T> handler, T item)
		{
			object value = null;
			return handler.TryGetRawValue(item, ref value) ? value : null;
		}

		/// <summary>
		/// Builds an HGraph that holds the given string vertices in order and no edges; tests add
		/// any edges afterwards.
		/// </summary>
		private static HGraph<string, Edge<string>> Graph(params string[] vertices)
		{
			var g = new HGraph<string, Edge<string>>(false);
			foreach (var v in vertices)
			{
				g.AddVertex(v);
			}
			return g;
		}

		/// <summary>
		/// Each vertex string is passed as its own text, and each edge becomes "a-b" from its two
		/// vertices; the serializer test expects these as the icon and link labels.
		/// </summary>
		private static ChartSerializer<HGraph<string, Edge<string>>, string, Edge<string>> Writer(HGraph<string, Edge<string>> g, LNChart chart)
		{
			return new ChartSerializer<HGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, e => e.Vertex1 + "-" + e.Vertex2, chart);
		}

		/// <summary>
		/// d is hidden, so the shown link c-d to it is dropped as well as the hidden a-c link.
		/// Every variant must then give only a, b, c with a-b and b-c.
		/// </summary>
		[Fact]
		public void EveryChartToGraphVariantTakesShownEndsAndLinks()
		{
			var chart = new LNChart();
			var a = Icon(chart, "a");
			var b = Icon(chart, "b");
			var c = Icon(chart, "c");
			var d = Icon(chart, "d");
			d.Shown = false;
			Link(chart, a, b);
			Link(chart, b, c);
			Link(chart, c, d);
			Link(chart, a, c).Shown = false;
			ChartVertexFactory<ChartVertex> vf = new ChartVertexFactory(chart).CreateVertex;
			ChartEdgeFactory<ChartVertex, ChartEdge> ef = new ChartEdgeFactory(chart).CreateEdge;
			// One expected text is shared by all nine variants, so they must agree on both vertex
			// order and edge order.
			const string shown = "a b c|a-b b-c";

			Assert.Equal(shown, Shape(chart.ToChartGraph(false)));
			Assert.True(chart.ToChartGraph(true).IsDirected);
			Assert.Equal(shown, Shape(chart.ToChartGraph(true)));
			Assert.Equal(shown, Shape(chart.ToVertexAndEdgeListChartGraph(true, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToUChartGraph(false, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToDChartGraph(false, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToBChartGraph(false, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToUndirectedChartGraph(false, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToDirectedChartGraph(false, vf, ef)));
			Assert.Equal(shown, Shape(chart.ToBidirectionalChartGraph(false, vf, ef)));

			// ShowAllFlag brings back d and both dropped links. a-c is expected second even though
			// it was linked last.
			chart.ShowAllFlag = true;
			Assert.Equal("a b c d|a-b a-c b-c c-d", Shape(chart.ToChartGraph(false)));
		}

		[Fact]
		public void DeserializerReadsAttributesAndDateTimeThroughHandlers()
		{
			var chart = new LNChart();
			var weight = chart.CreateAttributeClass("weight", AttributeType.Number, "", true, true, true);
			var note = chart.CreateAttributeClass("note", AttributeType.Text, "", true, true, true);
			var a = Icon(chart, "a");
			var link = Link(chart, a, Icon(chart, "b"), "x");
			a.set_AttributeValue(weight, 2.5);
			a.DateTime = new DateTime(2020, 5, 6);
			link.set_AttributeValue(note, "hi");
			var reader = Reader(chart, false);
			var vWeight = new PropertyHandler<ChartVertex>("weight", PropertyType.Double);
			var vWhen = new PropertyHandler<ChartVertex>("@DateTime", PropertyType.DateTime);
			var eNote = new PropertyHandler<ChartEdge>("note", PropertyType.String);
			reader.AddPropertyHandler(vWeight);
			reader.AddPropertyHandler(vWhen);
			reader.AddPropertyHandler(eNote);

			reader.Deserialize();

			var va = reader.VisitedGraph.Vertices.First();
			Assert.Equal(2.5, Value(vWeight, va));
			Assert.Equal(new DateTime(2020, 5, 6), Value(vWhen, va));
			Assert.Equal("hi", Value(eNote, reader.VisitedGraph.Edges.Single()));
		}

		/// <summary>
		/// b has no weight. With DeserializeMissingPropertiesAsDefault it is expected to get 0.0,
		/// the default double; without it the handler holds nothing for b, and Value gives null.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void DeserializerGivesAMissingAttributeTheDefaultOnlyWhenAsked(bool asDefault)
		{
			var chart = new LNChart();
			var weight = chart.CreateAttributeClass("weight", AttributeType.Number, "", true, true, true);
			Icon(chart, "a").set_AttributeValue(weight, 2.5);
			Icon(chart, "b");
			var reader = Reader(chart, false);
			reader.DeserializeMissingPropertiesAsDefault = asDefault;
			var handler = new PropertyHandler<ChartVertex>("weight", PropertyType.Double);
			reader.AddPropertyHandler(handler);

			reader.Deserialize();

			var vertices = reader.VisitedGraph.Vertices.ToList();
			Assert.Equal(2.5, Value(handler, vertices[0]));
			Assert.Equal(asDefault ? (object)0.0 : null, Value(handler, vertices[1]));
		}

		/// <summary>
		/// Under layout rules, the end shown as a label and its shown neighbour near are expected
		/// in AvoidItems and out of the graph. hidden, although linked to label, is not in
		/// AvoidItems, and ordered is simply left out. loose stays because its only link to label
		/// is hidden, so only far-loose remains.
		/// </summary>
		[Fact]
		public void LayoutRulesAvoidLabelEndsAndTheirNeighboursAndIgnoreOrderedAndHiddenEnds()
		{
			var chart = new LNChart();
			var label = Icon(chart, "label");
			var near = Icon(chart, "near");
			var ordered = Icon(chart, "ordered");
			var hidden = Icon(chart, "hidden");
			var far = Icon(chart, "far");
			var loose = Icon(chart, "loose");
			Model(label).Representation = Representation.Label;
			Model(ordered).IsOrdered = true;
			hidden.Shown = false;
			Link(chart, near, label);
			Link(chart, hidden, label);
			Link(chart, loose, label).Shown = false;
			Link(chart, far, loose);
			var reader = Reader(chart, false, true);

			reader.Deserialize();

			Assert.Equal(new[] { "label", "near" }, reader.AvoidItems.Select(m => m.Label));
			Assert.Equal("far loose|far-loose", Shape(reader.VisitedGraph));
		}

		/// <summary>
		/// The a-b link has a Start arrow, which points at its End1 a. With reversal edges on, its
		/// edge is expected to run b-a. The a-c link has an End arrow and stays a-c either way.
		/// </summary>
		[Theory]
		[InlineData(true, "b-a a-c")]
		[InlineData(false, "a-b a-c")]
		public void ReversalEdgesFollowALinkWhoseArrowPointsAtEndA(bool reversal, string edges)
		{
			var chart = new LNChart();
			var a = Icon(chart, "a");
			((LNLinkStyle)Link(chart, a, Icon(chart, "b")).Style).ArrowStyle = ArrowStyle.Start;
			((LNLinkStyle)Link(chart, a, Icon(chart, "c")).Style).ArrowStyle = ArrowStyle.End;
			var reader = Reader(chart, true);
			reader.CreateDirectedReversalEdges = reversal;

			reader.Deserialize();

			Assert.Equal("a b c|" + edges, Shape(reader.VisitedGraph));
		}

		/// <summary>
		/// The two a-b links are expected to become one edge under layout rules, and two edges
		/// otherwise. Without layout rules both a-b edges come before b-c, even though the second
		/// a-b link was made last.
		/// </summary>
		[Theory]
		[InlineData(true, "a-b b-c")]
		[InlineData(false, "a-b a-b b-c")]
		public void ParallelLinksGiveOneEdgeOnlyUnderLayoutRules(bool layoutRules, string edges)
		{
			var chart = new LNChart();
			var a = Icon(chart, "a");
			var b = Icon(chart, "b");
			Link(chart, a, b);
			Link(chart, b, Icon(chart, "c"));
			Link(chart, a, b);
			var reader = Reader(chart, false, layoutRules);

			reader.Deserialize();

			Assert.Equal("a b c|" + edges, Shape(reader.VisitedGraph));
		}

		/// <summary>
		/// The current link style hides label text first, so a visible label on the written link
		/// shows that ShowLinkLabels turned it on. The test also expects redraw not to be left
		/// suspended after Serialize.
		/// </summary>
		[Fact]
		public void SerializerDrawsIconsLinksAndAttributes()
		{
			var chart = new LNChart();
			chart.CurrentLinkStyle.set_SubItemVisible(SubItem.LinkLabelText, false);
			var weight = chart.CreateAttributeClass("weight", AttributeType.Number, "", true, true, true);
			var g = Graph("a", "b");
			g.AddEdge(new Edge<string>("a", "b"));
			var handler = new PropertyHandler<string>("weight", PropertyType.Double);
			handler.SetRawValue("a", 2.5);
			var writer = Writer(g, chart);
			writer.ShowLinkLabels = true;
			writer.AddPropertyHandler(handler);

			writer.Serialize();

			var ends = ChartUtilities.GetChartEnds(chart, true);
			var link = ChartUtilities.GetChartLinks(chart, true).Single();
			Assert.Equal(new[] { "a", "b" }, ends.Select(e => e.Label));
			Assert.Equal("a-b", link.Label);
			Assert.Same(ends[0], link.End1);
			Assert.Same(ends[1], link.End2);
			Assert.True(((LNLinkStyle)link.Style).get_SubItemVisible(SubItem.LinkLabelText));
			Assert.Equal(2.5, ends[0].get_AttributeValue(weight));
			Assert.False(chart.RedrawSuspended);
		}

		/// <summary>
		/// b has no value in the handler. As a default it is expected to be written as a present
		/// 0.0; otherwise the attribute is absent on b and reads as null.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SerializerWritesAMissingDoubleAsDefaultOnlyWhenAsked(bool asDefault)
		{
			var chart = new LNChart();
			var weight = chart.CreateAttributeClass("weight", AttributeType.Number, "", true, true, true);
			var handler = new PropertyHandler<string>("weight", PropertyType.Double);
			handler.SetRawValue("a", 2.5);
			var writer = Writer(Graph("a", "b"), chart);
			writer.SerializeMissingPropertiesAsDefault = asDefault;
			writer.AddPropertyHandler(handler);

			writer.Serialize();

			var ends = ChartUtilities.GetChartEnds(chart, true);
			Assert.Equal(2.5, ends[0].get_AttributeValue(weight));
			Assert.Equal(asDefault, ends[1].get_AttributePresent(weight));
			Assert.Equal(asDefault ? (object)0.0 : null, ends[1].get_AttributeValue(weight));
		}

		/// <summary>
		/// A vertex or edge made without a name is expected to get v1, e1 and so on as both its ID
		/// and its label. A given name takes that place instead. DirectedLinks should give the link
		/// an End arrow, pointing at v2, and ShowLinkLabels should show its label even though the
		/// style hides it.
		/// </summary>
		[Fact]
		public void FactoriesMakeNewIconsAndLinks()
		{
			var chart = new LNChart();
			chart.CurrentLinkStyle.set_SubItemVisible(SubItem.LinkLabelText, false);
			var vf = new ChartVertexFactory(chart);
			var ef = new ChartEdgeFactory(chart);
			ef.DirectedLinks = true;
			ef.ShowLinkLabels = true;

			var v1 = vf.CreateVertex();
			var v2 = vf.CreateVertex("Bob");
			var e1 = ef.CreateEdge(v1, v2);
			var e2 = ef.CreateEdge(v1, v2, "again");

			Assert.Equal(new[] { "v1", "Bob", "e1", "again" }, new[] { v1.ID, v2.ID, e1.ID, e2.ID });
			Assert.Equal(new[] { "v1", "Bob" }, ChartUtilities.GetChartEnds(chart, true).Select(e => e.Label));
			var link = ManagedChartUtilities.GetLNLink(chart, e1.ChartLinkModel);
			Assert.Equal("e1", link.Label);
			Assert.Same(ManagedChartUtilities.GetLNEnd(chart, v2.ChartEndModel), link.End2);
			Assert.Equal(ArrowStyle.End, ((LNLinkStyle)link.Style).ArrowStyle);
			Assert.True(((LNLinkStyle)link.Style).get_SubItemVisible(SubItem.LinkLabelText));
			Assert.Equal("again", ManagedChartUtilities.GetLNLink(chart, e2.ChartLinkModel).Label);
		}

		/// <summary>
		/// The second edge runs b to a, against the link already made from a to b. Read back with
		/// reversal edges, it must still come out as b-a.
		/// </summary>
		[Fact]
		public void DirectedEdgeMadeAgainstAnExistingConnectionReadsBackTheWayItWasMade()
		{
			var chart = new LNChart();
			var vf = new ChartVertexFactory(chart);
			var ef = new ChartEdgeFactory(chart);
			ef.DirectedLinks = true;
			var a = vf.CreateVertex("a");
			var b = vf.CreateVertex("b");
			ef.CreateEdge(a, b);
			ef.CreateEdge(b, a);
			var reader = Reader(chart, true);
			reader.CreateDirectedReversalEdges = true;

			reader.Deserialize();

			Assert.Equal("a b|a-b b-a", Shape(reader.VisitedGraph));
		}

		/// <summary>
		/// The hidden dummy comes first, so the expected numbers fit a, b and the two links having
		/// ids 2 to 5. ItemId then gives v2 v3 and e4 e5. ItemIdentity gives ID-A ID-B, and the
		/// links, which have no identity here, fall back to e plus their id. ItemLabel keeps Ann
		/// and knows and names the unlabelled b and link v1 and e1. SeqId numbers the items read,
		/// starting from 1.
		/// </summary>
		[Theory]
		[InlineData(ChartItemIdType.ItemIdentity, "ID-A ID-B", "e4 e5")]
		[InlineData(ChartItemIdType.ItemLabel, "Ann v1", "knows e1")]
		[InlineData(ChartItemIdType.ItemId, "v2 v3", "e4 e5")]
		[InlineData(ChartItemIdType.SeqId, "v1 v2", "e1 e2")]
		public void IdTypesNameVerticesAndEdgesOfExistingItems(ChartItemIdType idType, string vertexIds, string edgeIds)
		{
			var chart = new LNChart();
			Icon(chart, "dummy").Shown = false;
			var a = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "Ann", "ID-A");
			var b = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "", "ID-B");
			a.LabelIsIdentity = false;
			b.LabelIsIdentity = false;
			Link(chart, a, b, "knows");
			Link(chart, b, a, "");
			var vf = new ChartVertexFactory(chart);
			var ef = new ChartEdgeFactory(chart);
			vf.VertexIdType = idType;
			ef.EdgeIdType = idType;
			var reader = Reader(chart, false, false, vf, ef);

			reader.Deserialize();

			Assert.Equal(vertexIds, string.Join(" ", reader.VisitedGraph.Vertices.Select(v => v.ID)));
			Assert.Equal(edgeIds, string.Join(" ", reader.VisitedGraph.Edges.Select(e => e.ID)));
		}

		/// <summary>
		/// An icon created at 50,60 is expected to cover 32 by 48 from 34,44. The link's single
		/// corner, moved to 125,0, must become the edge's only control point.
		/// </summary>
		[Fact]
		public void PopulatorReadsExtentsAndCorners()
		{
			var chart = new LNChart();
			var link = Link(chart, Icon(chart, "a", 50, 60), Icon(chart, "b", 200, 60));
			link.Connection.AddCorner(0);
			link.Connection.get_Corner(0).Move(125, 0);
			var graph = chart.ToChartGraph(false);
			var layout = new Layout<ChartVertex, ChartEdge>();

			new ChartLayoutPopulator<ChartGraph, ChartVertex, ChartEdge>(chart, graph, layout).Compute();

			var geometry = layout.Geometry(graph.Vertices.First());
			Assert.Equal(P(34, 44), P(geometry.Position.X, geometry.Position.Y));
			Assert.Equal(P(32, 48), P(geometry.Size.Width, geometry.Size.Height));
			Assert.Equal("125,0", Path(layout.Geometry(graph.Edges.Single())));
		}

		/// <summary>
		/// Populating first copies the link's two corners into the layout. CircleLayout with Bend
		/// then replaces them with one point at the origin. Rendering must leave a single corner at
		/// 0,0, move all three icons (c included) to their Target points at radius 200, redraw
		/// once, and centre the viewport on the layout's bounding box at its height.
		/// </summary>
		[Fact]
		public void RendererMovesIconsAndCornersToTheLayout()
		{
			var chart = new LNChart();
			var a = Icon(chart, "a");
			var link = Link(chart, a, Icon(chart, "b"));
			Icon(chart, "c");
			link.Connection.AddCorner(0);
			link.Connection.AddCorner(0);
			var graph = chart.ToChartGraph(false);
			var algorithm = new CircleLayout(graph);
			algorithm.Bend = true;
			new ChartLayoutPopulator<ChartGraph, ChartVertex, ChartEdge>(chart, graph, algorithm.Layout).Compute();
			algorithm.Compute();

			new ChartLayoutRenderer<ChartGraph, ChartVertex, ChartEdge, CircleLayout>(chart, algorithm).Render();

			var ends = ChartUtilities.GetChartEnds(chart, true);
			for (var i = 0; i < ends.Count; i++)
			{
				var target = CircleLayout.Target(i, 3, CircleLayout.Radius);
				Assert.Equal(P(target.X, target.Y), TopLeft(ends[i]));
			}
			Assert.Equal("0,0", Corners(link.Connection));
			Assert.False(chart.RedrawSuspended);
			Assert.Equal(1, chart.RedrawCount);
			var box = algorithm.Layout.BoundingBox();
			var view = ChartUtilities.GetGraphicViewport(chart);
			Assert.Equal(box.X + box.Width / 2, view.X + view.Width / 2, 1.0);
			Assert.Equal(box.Y + box.Height / 2, view.Y + view.Height / 2, 1.0);
			Assert.Equal(box.Height, view.Height, 1.0);
		}

		/// <summary>
		/// Read paths and drawn paths both start from the edge's Vertex1, so when the edge runs
		/// from b they appear reversed against the connection's corners. The edge starts at a
		/// exactly when both flags are equal. For example, with a b-to-a link whose Start arrow
		/// points at b, the reversal edge runs from a.
		/// </summary>
		[Theory]
		[InlineData(false, false)]
		[InlineData(false, true)]
		[InlineData(true, false)]
		[InlineData(true, true)]
		public void CornersAreReadAndDrawnFromVertex1WhicheverWayRound(bool linkAgainstConnection, bool arrowAtEndA)
		{
			var chart = new LNChart();
			var a = Icon(chart, "a", 0, 0);
			var b = Icon(chart, "b", 300, 0);
			// This first link makes the connection run a to b. A link made b to a after it runs
			// against that connection.
			var link = Link(chart, a, b);
			if (linkAgainstConnection)
			{
				link.Shown = false;
				link = Link(chart, b, a);
			}
			if (arrowAtEndA)
			{
				((LNLinkStyle)link.Style).ArrowStyle = ArrowStyle.Start;
			}
			var connection = link.Connection;
			connection.AddCorner(0);
			connection.AddCorner(1);
			connection.get_Corner(0).Move(100, 50);
			connection.get_Corner(1).Move(200, -50);
			var reader = Reader(chart, true);
			reader.CreateDirectedReversalEdges = true;
			reader.Deserialize();
			var graph = reader.VisitedGraph;
			var algorithm = new CircleLayout(graph);
			var e = graph.Edges.Single();
			var fromA = e.Vertex1.Label == "a";

			new ChartLayoutPopulator<ChartGraph, ChartVertex, ChartEdge>(chart, graph, algorithm.Layout).Compute();

			Assert.Equal(linkAgainstConnection == arrowAtEndA, fromA);
			Assert.Equal(fromA ? "100,50 200,-50" : "200,-50 100,50", Path(algorithm.Layout.Geometry(e)));

			// Replacing the path and rendering must write the corners back in connection order,
			// reversing them again when Vertex1 is b.
			algorithm.Layout.ClearEdgePath(e);
			algorithm.Layout.AddControlPoint(e, new Point(110, 60));
			algorithm.Layout.AddControlPoint(e, new Point(210, -60));
			new ChartLayoutRenderer<ChartGraph, ChartVertex, ChartEdge, CircleLayout>(chart, algorithm).Render();

			Assert.Equal(fromA ? "110,60 210,-60" : "210,-60 110,60", Corners(connection));
		}

		/// <summary>
		/// In every mode, Run must place the icons at their CircleLayout targets and remove the
		/// corner, because no Bend leaves no control point. It must also move the label to segment
		/// 0, position 50. The expected redraws are exactly one with no animation, 2 to 100 when
		/// smooth, and exactly 3 when internal.
		/// </summary>
		[Theory]
		[InlineData(ChartAnimationMode.None, 1, 1)]
		[InlineData(ChartAnimationMode.Smooth, 2, 100)]
		[InlineData(ChartAnimationMode.Internal, 3, 3)]
		public void LayoutHelperLaysTheChartOutInEachModeAndArrangesLabels(ChartAnimationMode mode, int minDraws, int maxDraws)
		{
			var chart = new LNChart();
			var a = Icon(chart, "a", 10, 10);
			var link = Link(chart, a, Icon(chart, "b", 20, 20), "knows");
			Icon(chart, "c", 30, 30);
			link.Connection.AddCorner(0);
			link.LabelSegment = 3;
			var graph = chart.ToChartGraph(false);

			new ChartLayoutHelper<ChartGraph, ChartVertex, ChartEdge, CircleLayout>(chart, new CircleLayout(graph), mode).Run();

			var ends = ChartUtilities.GetChartEnds(chart, true);
			for (var i = 0; i < ends.Count; i++)
			{
				var target = CircleLayout.Target(i, 3, CircleLayout.Radius);
				Assert.Equal(P(target.X, target.Y), TopLeft(ends[i]));
			}
			Assert.Equal(0, link.CornerCount);
			Assert.Equal(new[] { 0, 50 }, new[] { link.LabelSegment, link.LabelPos });
			Assert.InRange(chart.RedrawCount, minDraws, maxDraws);
			Assert.False(chart.RedrawSuspended);
		}

		/// <summary>
		/// Each getter is expected to find a type or class by name and create one only when none
		/// exists. Icon, index and attribute type given to later calls are ignored, so each list
		/// keeps one entry. GetEntityType with a name alone gives null for Place.
		/// </summary>
		[Fact]
		public void ChartVocabularyIsFoundOrMadeOnceAndAttributesLoadedAndDeleted()
		{
			var chart = new LNChart();
			var person = ChartUtilities.GetEntityType("Person", "p.ico", 1, chart);
			var calls = ChartUtilities.GetLinkType("calls", 2, chart);
			var weight = ChartUtilities.GetAttributeClass("weight", AttributeType.Number, "", chart);
			Assert.Same(person, ChartUtilities.GetEntityType("Person", "q.ico", 3, chart));
			Assert.Same(person, ChartUtilities.GetEntityType("Person", chart));
			Assert.Null(ChartUtilities.GetEntityType("Place", chart));
			Assert.Same(calls, ChartUtilities.GetLinkType("calls", 4, chart));
			Assert.Same(calls, ChartUtilities.GetLinkType("calls", chart));
			Assert.Same(weight, ChartUtilities.GetAttributeClass("weight", AttributeType.Text, "", chart));
			Assert.Equal(new[] { 1, 1, 1 }, new[] { chart.EntityTypes.Count(), chart.LinkTypes.Count(), chart.AttributeClasses.Count() });
			var a = Icon(chart, "a");
			var hidden = Icon(chart, "hidden");
			var link = Link(chart, a, Icon(chart, "b"));
			hidden.Shown = false;
			a.set_AttributeValue(weight, 3.0);
			hidden.set_AttributeValue(weight, 5.0);
			link.set_AttributeValue(weight, 4.0);
			var graph = chart.ToChartGraph(false);

			// LoadAttributes maps each item to a double, or to the given default where the value
			// is absent. hidden is not in the graph, so its 5.0 is never read and b gets -1. An
			// unknown class name gives 7 for every item.
			var loaded = ChartUtilities.LoadAttributes(chart, "weight", -1, graph.Vertices);
			Assert.Equal(new[] { 3.0, -1.0 }, graph.Vertices.Select(v => loaded[v]));
			Assert.Equal(4.0, ChartUtilities.LoadAttributes(chart, "weight", -1, graph.Edges)[graph.Edges.Single()]);
			Assert.All(ChartUtilities.LoadAttributes(chart, "none", 7, graph.Vertices).Values, value => Assert.Equal(7.0, value));

			// The test expects every instance to be deleted, including those on the hidden icon
			// and on the link.
			ChartUtilities.DeleteAttributeInstances(weight, chart);

			Assert.Equal(0, weight.InstanceCount);
			Assert.False(chart.RedrawSuspended);
		}

		/// <summary>
		/// The getters take no chart, so the old values are saved and restored in finally, leaving
		/// later tests unaffected. Only the three calls given the chart (toggle, set curved lines,
		/// set spline) are expected to count in OptionsChangedCount.
		/// </summary>
		[Fact]
		public void CurvedLinesAndSplineAreKeptAndChartsRefreshed()
		{
			var chart = new LNChart();
			var oldCurved = ChartUtilities.GetCurvedLines();
			var oldSpline = ChartUtilities.GetCurvedLineSpline();
			try
			{
				ChartUtilities.SetCurvedLines(true);
				Assert.True(ChartUtilities.GetCurvedLines());
				Assert.False(ChartUtilities.ToggleCurvedLines());
				Assert.False(ChartUtilities.GetCurvedLines());
				Assert.True(ChartUtilities.ToggleCurvedLines(chart));
				Assert.True(ChartUtilities.GetCurvedLines());
				ChartUtilities.SetCurvedLines(false, chart);
				Assert.False(ChartUtilities.GetCurvedLines());
				ChartUtilities.SetCurvedLineSpline(CurvedLineSpline.Natural);
				Assert.Equal(CurvedLineSpline.Natural, ChartUtilities.GetCurvedLineSpline());
				ChartUtilities.SetCurvedLineSpline(CurvedLineSpline.Catmull_Rom, chart);
				Assert.Equal(CurvedLineSpline.Catmull_Rom, ChartUtilities.GetCurvedLineSpline());
				Assert.Equal(3, chart.OptionsChangedCount);
				Assert.False(chart.RedrawSuspended);
			}
			finally
			{
				ChartUtilities.SetCurvedLines(oldCurved);
				ChartUtilities.SetCurvedLineSpline(oldSpline);
			}
		}

		/// <summary>
		/// Only the link with a non-empty label and visible label text is expected to move to
		/// segment 0, position 50. The other two keep 3 and 7.
		/// </summary>
		[Fact]
		public void LinkLabelsOfNamedShownLinksGoToTheMidPoint()
		{
			var chart = new LNChart();
			var a = Icon(chart, "a", 0, 0);
			var b = Icon(chart, "b", 100, 0);
			var named = Link(chart, a, b, "x");
			var unshown = Link(chart, a, b, "y");
			((LNLinkStyle)unshown.Style).set_SubItemVisible(SubItem.LinkLabelText, false);
			var unnamed = Link(chart, a, b, "");
			foreach (var link in new[] { named, unshown, unnamed })
			{
				link.LabelSegment = 3;
				link.LabelPos = 7;
			}

			ChartUtilities.ArrangeLinkLabels(chart);

			Assert.Equal(new[] { 0, 50, 3, 7, 3, 7 }, new[] { named.LabelSegment, named.LabelPos, unshown.LabelSegment, unshown.LabelPos, unnamed.LabelSegment, unnamed.LabelPos });
			Assert.False(chart.RedrawSuspended);
		}

		/// <summary>
		/// From a at 0,0, the corner at 30,40 is 50 away and b at 30,100 is 60 further, 110 in all.
		/// The midpoint, 55, lies 5 into the second segment, which is 8.33 per cent and is expected
		/// as 8. A b-to-a link is measured from b: 55 of the first 60 gives segment 0, position 91.
		/// </summary>
		[Theory]
		[InlineData(false, 1, 8)]
		[InlineData(true, 0, 91)]
		public void LinkLabelMidPointIsMeasuredAlongTheLinkFromItsEnd1(bool linkAgainstConnection, int segment, int pos)
		{
			var chart = new LNChart();
			var a = Icon(chart, "a", 0, 0);
			var b = Icon(chart, "b", 30, 100);
			if (linkAgainstConnection)
			{
				Link(chart, a, b);
			}
			var link = linkAgainstConnection ? Link(chart, b, a, "x") : Link(chart, a, b, "x");
			link.Connection.AddCorner(0);
			link.Connection.get_Corner(0).Move(30, 40);

			ChartUtilities.ArrangeLinkLabels(chart);

			Assert.Equal(new[] { segment, pos }, new[] { link.LabelSegment, link.LabelPos });
		}

		/// <summary>
		/// A 1600 by 600 box is expected to give a view 1600 wide and 1200 tall starting at y -300.
		/// That keeps the box centred vertically at y 300.
		/// </summary>
		[Fact]
		public void FitBoxInViewThenGetGraphicViewportShowsTheBox()
		{
			var chart = new LNChart();

			ChartUtilities.FitBoxInView(chart, new Rect { X = 0, Y = 0, Width = 1600, Height = 600 }, false);

			var view = ChartUtilities.GetGraphicViewport(chart);
			Assert.Equal(new[] { 0.0, -300, 1600, 1200 }, new[] { view.X, view.Y, view.Width, view.Height });
		}

		/// <summary>
		/// The rows fit a view 800 by 600 at scaling 1. A 200 by 100 box would need scaling 4,
		/// which is capped at 2, so the view is 400 by 300 centred on 200,150, starting at 0,0. A
		/// 100 by 75 box centred on 50,37.5 gives -150,-112.5, expected as -112. A 100 by 600 box
		/// fits at scaling 1 with x at 50-400, which is -350.
		/// </summary>
		[Theory]
		[InlineData(1.0, 100.0, 100.0, 200.0, 100.0, false, 0.0, 0.0, 2.0)]
		[InlineData(0.5, 0.0, 0.0, 100.0, 75.0, true, -150.0, -112.0, 2.0)]
		[InlineData(0.5, 0.0, 0.0, 400.0, 300.0, true, 0.0, 0.0, 2.0)]
		[InlineData(1.0, 0.0, 0.0, 100.0, 600.0, false, -350.0, 0.0, 1.0)]
		public void FitBoxInViewCapsZoomAtTwoAndCentresTheBox(double scaling, double x, double y, double w, double h, bool smooth,
			double viewX, double viewY, double newScaling)
		{
			var chart = new LNChart();
			var viewport = chart.Viewports.CurrentView;
			viewport.Scaling = (float)scaling;

			ChartUtilities.FitBoxInView(chart, new Rect { X = x, Y = y, Width = w, Height = h }, smooth);

			Assert.Equal(new[] { viewX, viewY, newScaling }, new[] { viewport.ViewX, viewport.ViewY, viewport.Scaling });
		}

		/// <summary>
		/// A chart whose only icon is hidden counts as empty, and a link to a hidden end is not
		/// shown. A connection is expected to count as selected only through a shown selected link:
		/// ad is selected but hidden. GetChartModel must return the same model each time.
		/// </summary>
		[Fact]
		public void ItemsAreListedByWhatIsShown()
		{
			Assert.True(ChartUtilities.IsEmptyChart(new LNChart()));
			var chart = new LNChart();
			var a = Icon(chart, "a");
			var b = Icon(chart, "b");
			var c = Icon(chart, "c");
			var d = Icon(chart, "d");
			var ab = Link(chart, a, b, "ab");
			var ad = Link(chart, a, d, "ad");
			c.Shown = false;
			ad.Shown = false;
			ab.Selected = true;
			ad.Selected = true;
			var model = ManagedChartUtilities.GetChartModel(chart);

			Assert.False(ChartUtilities.IsEmptyChart(chart));
			Assert.False(ChartUtilities.IsShownOnChart(c));
			Assert.False(ChartUtilities.IsShownOnChart(ad));
			Assert.False(ChartUtilities.IsShownOnChart(ad.Connection));
			Assert.Equal(new LNEnd[] { a, b, d }, ChartUtilities.GetChartEnds(chart, true));
			Assert.Equal(new[] { ab }, ChartUtilities.GetChartLinks(chart, true));
			Assert.Equal(new[] { ab.Connection }, ChartUtilities.GetChartConnections(chart, true));
			Assert.True(ChartUtilities.IsSelected(ab.Connection));
			Assert.False(ChartUtilities.IsSelected(ad.Connection));
			Assert.Same(model, ManagedChartUtilities.GetChartModel(chart));
			Assert.Equal(new LNEnd[] { a, b, d }, ManagedChartUtilities.GetEndModels(model, true).Select(m => ManagedChartUtilities.GetLNEnd(chart, m)));
			Assert.Equal(new[] { ab }, ManagedChartUtilities.GetLinkModels(model, true).Select(m => ManagedChartUtilities.GetLNLink(chart, m)));

			// With ShowAllFlag on, c comes back and the a-d connection counts too, giving two
			// connections.
			chart.ShowAllFlag = true;
			Assert.Equal(new LNEnd[] { a, b, c, d }, ChartUtilities.GetChartEnds(chart, true));
			Assert.Equal(2, ChartUtilities.GetChartConnections(chart, true).Count);
			var other = new LNChart();
			var x = Icon(other, "x");
			x.Shown = false;
			Assert.True(ChartUtilities.IsEmptyChart(other));
			Assert.False(ChartUtilities.IsShownOnChart(Link(other, Icon(other, "y"), x).Connection));
		}

		/// <summary>
		/// count1 counts arrows pointing at the connection's first end a, and count2 those pointing
		/// at b. The a-b End arrow and the b-a Start arrow point at b. The b-a End arrow points at
		/// a. The both-ways arrow counts once at each end, and None counts at neither. So a has 2
		/// and b has 3.
		/// </summary>
		[Fact]
		public void ArrowsAreCountedAtTheEndTheyPointToAndVerticesSortByPlaneTypeLabelAndId()
		{
			var chart = new LNChart();
			var a = Icon(chart, "a");
			var b = Icon(chart, "b");
			var styles = new[] { ArrowStyle.End, ArrowStyle.End, ArrowStyle.Start, ArrowStyle.Arrow3BothWays, ArrowStyle.None };
			var links = new[] { Link(chart, a, b), Link(chart, b, a), Link(chart, b, a), Link(chart, a, b), Link(chart, a, b) };
			for (var i = 0; i < links.Length; i++)
			{
				((LNLinkStyle)links[i].Style).ArrowStyle = styles[i];
			}
			int count1, count2;

			ChartUtilities.GetArrowCounts(chart.Connections.Single(), out count1, out count2);

			Assert.Equal(new[] { 2, 3 }, new[] { count1, count2 });

			var sorting = new LNChart();
			sorting.CurrentIconStyle.Type = ChartUtilities.GetEntityType("Person", "", 0, sorting);
			Icon(sorting, "Bob");
			Icon(sorting, "ann");
			Model(Icon(sorting, "aaron")).Representation = Representation.Label;
			Icon(sorting, "Ann");
			sorting.CurrentIconStyle.Type = null;
			Icon(sorting, "zed");
			// The list is reversed first, so only Sort can restore the order. zed, which has no
			// type, is expected first. The Person icons follow by label, with ann before Ann,
			// which was made after it. aaron comes last, since it is shown as a label, even though
			// its name sorts first.
			var vertices = sorting.ToChartGraph(false).Vertices.Reverse().ToList();

			vertices.Sort(ManagedChartUtilities.CompareChartVerticesByTypeAndLabel);

			Assert.Equal(new[] { "zed", "ann", "Ann", "Bob", "aaron" }, vertices.Select(v => v.Label));
		}
	}
}
