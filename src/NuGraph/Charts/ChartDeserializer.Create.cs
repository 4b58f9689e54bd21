using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.Internal.Models;

namespace i2.Notebook.NuGraph.Charts
{
	public sealed partial class ChartDeserializer<TGraph, TVertex, TEdge>
	{
		/// <summary>
		/// One vertex for each shown end; with LayoutRules an end may instead be avoided or
		/// ignored.
		/// </summary>
		private Dictionary<EndModel, TVertex> CreateVertices()
		{
			mAvoidItems.Clear();
			var vertices = new Dictionary<EndModel, TVertex>();
			foreach (var endModel in ManagedChartUtilities.GetEndModels(ChartModel, true))
			{
				var action = mLayoutRules ? LayoutVertexAction(endModel) : VertexAction.Add;
				if (action == VertexAction.Avoid)
				{
					mAvoidItems.Add(endModel);
				}
				else if (action == VertexAction.Add)
				{
					var v = mVertexFactory(endModel);
					SetVertexProperties(v);
					VisitedGraph.AddVertex(v);
					vertices.Add(endModel, v);
				}
			}
			return vertices;
		}

		private void CreateUndirectedEdges(Dictionary<EndModel, TVertex> vertices)
		{
			CreateEdges(vertices, false);
		}

		private void CreateDirectedEdges(Dictionary<EndModel, TVertex> vertices)
		{
			CreateEdges(vertices, CreateDirectedReversalEdges);
		}

		/// <summary>
		/// One edge for each shown link whose two ends have vertices, running from EndA to EndB.
		/// With LayoutRules a run of links with the same EndA and the same EndB gives one edge, since
		/// a layout moves the connection rather than each link; links the other way give another.
		/// </summary>
		private void CreateEdges(Dictionary<EndModel, TVertex> vertices, bool reversal)
		{
			var links = ManagedChartUtilities.GetLinkModels(ChartModel, true);
			for (var k = 0; k < links.Count; k += mLayoutRules ? CountSameEndLinks(k, links) : 1)
			{
				var link = links[k];
				TVertex vA, vB;
				if (vertices.TryGetValue(link.EndA, out vA) && vertices.TryGetValue(link.EndB, out vB))
				{
					// A link whose arrow points from EndB to EndA gives an edge the other way round.
					var e = reversal && link.ArrowStyle == ArrowStyle.Start
						? mEdgeFactory(vB, vA, link)
						: mEdgeFactory(vA, vB, link);
					SetEdgeProperties(e);
					VisitedGraph.AddEdge(e);
				}
			}
		}
	}
}
