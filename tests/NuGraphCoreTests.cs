/*
 * Checks the core NuGraph graph types, layout and property handlers. Vertex and edge insertion is
 * refused for duplicates, for missing ends, for reversed parallels in undirected graphs and for
 * self-loops when these are disabled. A layout's bounding box spans vertex boxes and control
 * points, and a property handler reports a missing value together with its type's default. Tests
 * seed graphs through With, then check AddVertex and AddEdge results and the Vertices and Edges
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Serialization;
using Xunit;

namespace i2.Notebook.NuGraph.Tests
{
	public class NuGraphCoreTests
	{
		/// <summary>
		/// Adds each vertex in the order given and returns the same graph, so a graph can be built
		/// and seeded in one expression; the constraint accepts any graph over string vertices and
		/// Edge&lt;string&gt;.
		/// </summary>
		private static T With<T>(T g, params string[] vertices) where T : GraphBase<string, Edge<string>>
		{
			foreach (var v in vertices)
			{
				g.AddVertex(v);
			}
			return g;
		}

		[Fact]
		public void RefusesDuplicateVertexAndEdgeWithMissingEnd()
		{
			var g = With(new UGraph<string, Edge<string>>(false, true), "a", "b");

			Assert.False(g.AddVertex("a"));
			// Refused because "x" is not a vertex; the next two asserts show that neither refused
			// call changed the vertices or edges.
			Assert.False(g.AddEdge(new Edge<string>("a", "x")));
			Assert.Equal(new[] { "a", "b" }, g.Vertices);
			Assert.Empty(g.Edges);
		}

		[Fact]
		public void ParallelEdgesRefusedEitherWayRoundInUndirectedButKeptByHGraph()
		{
			var u = With(new UndirectedGraph<string, Edge<string>>(false), "a", "b");
			Assert.True(u.AddEdge(new Edge<string>("a", "b")));
			// In an undirected graph, "b"-"a" counts as the same pair as "a"-"b", so this parallel
			// edge is refused and one edge remains.
			Assert.False(u.AddEdge(new Edge<string>("b", "a")));
			Assert.Single(u.Edges);

			var h = With(new HGraph<string, Edge<string>>(false), "a", "b");
			var first = new Edge<string>("a", "b");
			var second = new Edge<string>("a", "b");
			Assert.True(h.AddEdge(first));
			// HGraph keeps two distinct edges with the same ends, in insertion order.
			Assert.True(h.AddEdge(second));
			Assert.Equal(new[] { first, second }, h.Edges);
		}

		[Fact]
		public void DirectedGraphWithoutSelfLoopsRefusesOne()
		{
			var g = With(new DirectedGraph<string, Edge<string>>(false, false), "a");

			Assert.True(g.IsDirected);
			Assert.False(g.AddEdge(new Edge<string>("a", "a")));
		}

		[Fact]
		public void BoundingBoxCoversVertexBoxesAndControlPoints()
		{
			var layout = new Layout<string, Edge<string>>();
			// A layout with no vertices or edges yields a default Rect.
			Assert.Equal(new Rect(), layout.BoundingBox());

			layout.AddVertex("a");
			layout.Geometry("a").Position = new Point(10, 20);
			layout.Geometry("a").Size = new Size(30, 40);
			var e = new Edge<string>("a", "a");
			layout.AddEdge(e);
			layout.AddControlPoint(e, new Point(-5, 100));

			// Worked numbers: the vertex box runs x 10..40 and y 20..60, and the control point is
			// (-5,100), so X = -5, Y = 20, Width = 40 - (-5) = 45 and Height = 100 - 20 = 80.
			var box = layout.BoundingBox();
			Assert.Equal(-5, box.X);
			Assert.Equal(20, box.Y);
			Assert.Equal(45, box.Width);
			Assert.Equal(80, box.Height);
		}

		public static IEnumerable<object[]> Defaults()
		{
			yield return new object[] { PropertyType.String, "" };
			yield return new object[] { PropertyType.Int32, 0 };
			yield return new object[] { PropertyType.Double, 0.0 };
			yield return new object[] { PropertyType.Boolean, false };
			yield return new object[] { PropertyType.DateTime, DateTime.MinValue };
		}

		[Theory]
		[MemberData(nameof(Defaults))]
		public void MissingValueGivesFalseAndTheTypeDefault(PropertyType type, object expected)
		{
			var handler = new PropertyHandler<string>("p", type);
			object value = null;

			// No value was ever set for "a", so the call returns false yet still writes the type's
			// default into value; Defaults gives one expected default per PropertyType.
			Assert.False(handler.TryGetRawValue("a", ref value));
			Assert.Equal(expected, value);
		}
	}
}
