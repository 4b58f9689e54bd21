using System;
using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout;

namespace i2.Notebook.NuGraph.Charts
{
	public partial class ChartLayoutHelper<TGraph, TVertex, TEdge, TAlgorithm>
	{
		/// <summary>
		/// Smooth mode draws this many steps from the old places to the new ones, the last being
		/// the result.
		/// </summary>
		private const int SmoothSteps = 5;

		public ChartLayoutHelper(LNChart chart, TAlgorithm algorithm, ChartAnimationMode animationMode)
		{
			this.chart = chart;
			this.chartModel = ManagedChartUtilities.GetChartModel(chart);
			mAlgorithm = algorithm;
			mAnimationMode = animationMode;
		}

		/// <summary>
		/// Reads the chart's own geometry into the algorithm's layout and returns the renderer
		/// that draws that layout back.
		/// </summary>
		private ChartLayoutRenderer<TGraph, TVertex, TEdge, TAlgorithm> Populate()
		{
			new ChartLayoutPopulator<TGraph, TVertex, TEdge>(chart, mAlgorithm.VisitedGraph, mAlgorithm.Layout).Compute();
			return new ChartLayoutRenderer<TGraph, TVertex, TEdge, TAlgorithm>(chart, mAlgorithm);
		}

		private void DoLayout()
		{
			var renderer = Populate();
			mAlgorithm.Compute();
			renderer.Render();
		}

		/// <summary>
		/// Draws each intermediate layout the algorithm reports, then the result.
		/// </summary>
		private void DoInternalAnimation()
		{
			var renderer = Populate();
			EventHandler draw = (sender, args) => renderer.Render();
			mAlgorithm.IterationEnded += draw;
			mAlgorithm.Compute();
			mAlgorithm.IterationEnded -= draw;
			renderer.Render();
		}

		/// <summary>
		/// Moves each icon and corner in a few steps from its old place towards its new one. Where
		/// a link's corner count changes, its new corners are drawn from the first step.
		/// </summary>
		private void DoSmoothAnimation()
		{
			var renderer = Populate();
			var layout = mAlgorithm.Layout;
			var oldPositions = GetPositions(layout);
			var oldPaths = GetPaths(layout);
			mAlgorithm.Compute();
			var newPositions = GetPositions(layout);
			var newPaths = GetPaths(layout);

			for (int step = 1; step <= SmoothSteps; step++)
			{
				double t = (double)step / SmoothSteps;
				foreach (var v in newPositions.Keys)
				{
					layout.Geometry(v).Position = Between(oldPositions[v], newPositions[v], t);
				}
				foreach (var pair in newPaths)
				{
					var oldPath = oldPaths[pair.Key];
					layout.ClearEdgePath(pair.Key);
					for (int i = 0; i < pair.Value.Count; i++)
					{
						var p = oldPath.Count == pair.Value.Count ? Between(oldPath[i], pair.Value[i], t) : pair.Value[i];
						layout.AddControlPoint(pair.Key, p);
					}
				}
				renderer.Render();
			}
		}

		private Dictionary<TVertex, Point> GetPositions(Layout<TVertex, TEdge> layout)
		{
			var positions = new Dictionary<TVertex, Point>();
			foreach (var v in mAlgorithm.VisitedGraph.Vertices)
			{
				positions[v] = layout.Geometry(v).Position;
			}
			return positions;
		}

		private Dictionary<TEdge, List<Point>> GetPaths(Layout<TVertex, TEdge> layout)
		{
			var paths = new Dictionary<TEdge, List<Point>>();
			foreach (var e in mAlgorithm.VisitedGraph.Edges)
			{
				var geometry = layout.Geometry(e);
				var path = new List<Point>();
				for (int i = 0; i < geometry.ControlPointCount; i++)
				{
					path.Add(geometry.GetControlPoint(i));
				}
				paths[e] = path;
			}
			return paths;
		}

		private static Point Between(Point from, Point to, double t)
		{
			return new Point(from.X + (to.X - from.X) * t, from.Y + (to.Y - from.Y) * t);
		}
	}
}
