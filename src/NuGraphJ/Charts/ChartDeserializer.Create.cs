using System.Collections.Generic;
using Interop.i2NotebookData;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public sealed partial class ChartDeserializer<TGraph, TVertex, TEdge>
    {
        /// <summary>
        /// One vertex for each shown end; with layout rules an end may instead be avoided or
        /// ignored.
        /// </summary>
        private Dictionary<EndModel, TVertex> CreateVertices()
        {
            mAvoidItems.Clear();
            var endModelToVertexMap = new Dictionary<EndModel, TVertex>();
            foreach (EndModel endModel in ManagedChartUtilities.GetEndModels(mChartModel, true))
            {
                VertexAction action = mLayoutRules ? LayoutVertexAction(endModel) : VertexAction.Add;
                if (action == VertexAction.Avoid)
                {
                    mAvoidItems.Add(endModel);
                }
                else if (action == VertexAction.Add)
                {
                    TVertex v = mVertexFactory(endModel);
                    SetVertexAttributes(v);
                    VisitedGraph.AddVertex(v);
                    endModelToVertexMap.Add(endModel, v);
                }
            }
            return endModelToVertexMap;
        }

        private void CreateUndirectedEdges(Dictionary<EndModel, TVertex> endModelToVertexMap)
        {
            CreateEdges(endModelToVertexMap, false);
        }

        private void CreateDirectedEdges(Dictionary<EndModel, TVertex> endModelToVertexMap)
        {
            CreateEdges(endModelToVertexMap, CreateDirectedReversalEdges);
        }

        /// <summary>
        /// One edge for each shown link whose two ends have vertices, from EndA to EndB. With
        /// layout rules a run of links with the same EndA and the same EndB gives one edge, since a
        /// layout moves the connection rather than each link; links the other way give another.
        /// </summary>
        private void CreateEdges(Dictionary<EndModel, TVertex> endModelToVertexMap, bool reversal)
        {
            List<LinkModel> links = ManagedChartUtilities.GetLinkModels(mChartModel, true);
            for (int k = 0; k < links.Count; k += mLayoutRules ? CountSameEndLinks(k, links) : 1)
            {
                LinkModel link = links[k];
                TVertex vA, vB;
                if (endModelToVertexMap.TryGetValue(link.EndA, out vA) && endModelToVertexMap.TryGetValue(link.EndB, out vB))
                {
                    // A link whose arrow points from EndB to EndA gives an edge the other way round.
                    TEdge e = (reversal && link.ArrowStyle == ArrowStyle.Start)
                        ? mEdgeFactory(vB, vA, link)
                        : mEdgeFactory(vA, vB, link);
                    SetEdgeAttributes(e);
                    VisitedGraph.AddEdge(e);
                }
            }
        }
    }
}
