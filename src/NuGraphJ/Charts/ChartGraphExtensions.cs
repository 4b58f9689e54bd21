using Interop.i2NotebookData;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public static class ChartGraphExtensions
    {
        /// <summary>
        /// The vertex and edge factories must use the same chart that the model comes from, because
        /// edges map ends and links through that chart. This uses the default deserializer
        /// settings: no layout rules and no attribute handlers.
        /// </summary>
        public static ChartGraph ToChartGraph(this LNChart chart, bool directed)
        {
            // Create the vertex and edge factories.
            ChartVertexFactory vertexFactory = new ChartVertexFactory(chart);
            ChartEdgeFactory edgeFactory = new ChartEdgeFactory(chart);

            // Extract the underlying model and create a new graph with it.
            IChartModel iModel = ManagedChartUtilities.GetChartModel(chart);
            ChartGraph graph = new ChartGraph(iModel, directed);

            // Deserialize to graph.
            ChartDeserializer<ChartGraph, ChartVertex, ChartEdge> d
                    = new ChartDeserializer<ChartGraph, ChartVertex, ChartEdge>(graph, vertexFactory.CreateVertex, edgeFactory.CreateEdge);
            d.Deserialize();

            // Return the now populated graph.
            return graph;
        }

        /// <summary>
        /// Like ToChartGraph but with caller-supplied factories. Directedness passed here decides
        /// whether directed or undirected edge creation is used.
        /// </summary>
        public static VertexAndEdgeListChartGraph<TVertex,TEdge> ToVertexAndEdgeListChartGraph<TVertex,TEdge>(this LNChart chart, bool directed, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex,TEdge> edgeFactory)
            where TVertex : IChartVertex
            where TEdge : IChartEdge<TVertex>
        {
            // Extract the underlying model and create a new graph with it.
            IChartModel iModel = ManagedChartUtilities.GetChartModel(chart);
            VertexAndEdgeListChartGraph<TVertex,TEdge> graph = new VertexAndEdgeListChartGraph<TVertex,TEdge>(iModel, directed);

            // Deserialize to graph.
            ChartDeserializer<VertexAndEdgeListChartGraph<TVertex,TEdge>, TVertex, TEdge> d
                    = new ChartDeserializer<VertexAndEdgeListChartGraph<TVertex, TEdge>, TVertex, TEdge>(graph, vertexFactory, edgeFactory);
            d.Deserialize();

            // Return the now populated graph.
            return graph;
        }

        /// <summary>
        /// Builds a graph with the given parallel-edge rule from the chart, using the caller's
        /// factories. The graph is cleared and fully populated before it is returned.
        /// </summary>
        public static UChartGraph<TVertex, TEdge> ToUChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex
            where TEdge : IChartEdge<TVertex>
        {
            // Extract the underlying model and create a new graph with it.
            IChartModel iModel = ManagedChartUtilities.GetChartModel(chart);
            UChartGraph<TVertex, TEdge> graph = new UChartGraph<TVertex, TEdge>(iModel, allowParallelEdges);

            // Deserialize to graph.
            ChartDeserializer<UChartGraph<TVertex, TEdge>, TVertex, TEdge> d
                    = new ChartDeserializer<UChartGraph<TVertex, TEdge>, TVertex, TEdge>(graph, vertexFactory, edgeFactory);
            d.Deserialize();

            // Return the now populated graph.
            return graph;
        }

        /// <summary>
        /// Same as ToUChartGraph but builds a DChartGraph, whose parallel-edge rule is set by
        /// allowParallelEdges.
        /// </summary>
        public static DChartGraph<TVertex, TEdge> ToDChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex
            where TEdge : IChartEdge<TVertex>
        {
            // Extract the underlying model and create a new graph with it.
            IChartModel iModel = ManagedChartUtilities.GetChartModel(chart);
            DChartGraph<TVertex, TEdge> graph = new DChartGraph<TVertex, TEdge>(iModel, allowParallelEdges);

            // Deserialize to graph.
            ChartDeserializer<DChartGraph<TVertex, TEdge>, TVertex, TEdge> d
                    = new ChartDeserializer<DChartGraph<TVertex, TEdge>, TVertex, TEdge>(graph, vertexFactory, edgeFactory);
            d.Deserialize();

            // Return the now populated graph.
            return graph;
        }

        /// <summary>
        /// Same as ToUChartGraph but builds a BChartGraph, whose parallel-edge rule is set by
        /// allowParallelEdges.
        /// </summary>
        public static BChartGraph<TVertex, TEdge> ToBChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex
            where TEdge : IChartEdge<TVertex>
        {
            // Extract the underlying model and create a new graph with it.
            IChartModel iModel = ManagedChartUtilities.GetChartModel(chart);
            BChartGraph<TVertex, TEdge> graph = new BChartGraph<TVertex, TEdge>(iModel, allowParallelEdges);

            // Deserialize to graph.
            ChartDeserializer<BChartGraph<TVertex, TEdge>, TVertex, TEdge> d
                    = new ChartDeserializer<BChartGraph<TVertex, TEdge>, TVertex, TEdge>(graph, vertexFactory, edgeFactory);
            d.Deserialize();

            // Return the now populated graph.
            return graph;
        }
    }
}
