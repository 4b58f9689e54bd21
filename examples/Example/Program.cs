/*
 * Builds a small chart, turns it into a graph, lays that graph out with CircleLayout and prints
 * where each icon and link corner ended up. CircleLayout only works on the Layout the helper hands
 * it: it places every vertex box first, then reads those boxes' centres to bend each edge. The
 * helper must therefore be built and run before the chart is read back.
 */
using System;
using System.Linq;

using Interop.i2NotebookData;

using i2.Notebook.NuGraph.Charts;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout.Algorithms;

namespace Example
{
	/// <summary>
	/// The caller's layout algorithm: the icons evenly on a circle, each link bent once towards
	/// the centre.
	/// </summary>
	class CircleLayout : LayoutAlgorithmBase<ChartGraph, ChartVertex, ChartEdge>
	{
		const double Radius = 150;

		public CircleLayout(ChartGraph graph) : base(graph)
		{
		}

		protected override void InternalCompute()
		{
			int i = 0;
			foreach (var v in VisitedGraph.Vertices)
			{
				// Layout.Geometry throws KeyNotFoundException for a vertex never added, so the
				// layout must already be filled when Compute runs.
				var geometry = Layout.Geometry(v);
				// i++ hands out 0, 1, 2 and so on, so with three vertices the angles are 0, 2π/3
				// and 4π/3.
				double angle = 2 * Math.PI * i++ / VisitedGraph.VertexCount;
				// Position is the box's top-left corner, so half the size is subtracted to put the
				// centre on the circle. At angle 0 with width 40, X is 130 and the centre is at
				// 150.
				geometry.Position = new Point(Radius * Math.Cos(angle) - geometry.Size.Width / 2,
					Radius * Math.Sin(angle) - geometry.Size.Height / 2);
			}
			foreach (var e in VisitedGraph.Edges)
			{
				var c1 = Layout.Geometry(e.Vertex1).Center;
				var c2 = Layout.Geometry(e.Vertex2).Center;
				// Clearing first leaves exactly one control point, whatever corners the edge
				// already had.
				Layout.ClearEdgePath(e);
				// The point is half the midpoint of the two centres, halfway towards the circle's
				// centre. Centres (150, 0) and (0, 150) give (37.5, 37.5).
				Layout.AddControlPoint(e, new Point((c1.X + c2.X) / 4, (c1.Y + c2.Y) / 4));
			}
		}
	}

	static class Program
	{
		static void Main()
		{
			// A chart made with the chart program's stand-in: four icons, one of them hidden, and
			// four links, two of them parallel.
			var chart = new LNChart();
			var anna = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "Anna", "Anna");
			var bob = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "Bob", "Bob");
			var carl = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "Carl", "Carl");
			var dora = chart.CreateIcon(chart.CurrentIconStyle, 0, 0, "Dora", "Dora");
			dora.Shown = false;
			chart.CreateLink(chart.CurrentLinkStyle, anna, bob, "calls");
			chart.CreateLink(chart.CurrentLinkStyle, anna, bob, "meets");
			chart.CreateLink(chart.CurrentLinkStyle, bob, carl, "pays");
			chart.CreateLink(chart.CurrentLinkStyle, carl, dora, "knows");

			var graph = chart.ToChartGraph(false);
			Console.WriteLine("Graph: {0} vertices, {1} edges", graph.VertexCount, graph.Edges.Count());

			var helper = new ChartLayoutHelper<ChartGraph, ChartVertex, ChartEdge, CircleLayout>(
				chart, new CircleLayout(graph), ChartAnimationMode.None);
			helper.Run();

			foreach (var end in ChartUtilities.GetChartEnds(chart, true))
			{
				Console.WriteLine("{0} at ({1}, {2})", end.Label, end.X, end.Y);
			}
			foreach (var link in ChartUtilities.GetChartLinks(chart, true))
			{
				var corners = Enumerable.Range(0, link.CornerCount).Select(i => link.get_Corner(i))
					.Select(c => string.Format("({0}, {1})", c.X, c.Y));
				Console.WriteLine("{0} -> {1} '{2}': corners {3}", link.End1.Label, link.End2.Label, link.Label,
					string.Join(" ", corners));
			}
		}
	}
}
