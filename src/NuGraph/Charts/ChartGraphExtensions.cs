/*
 * Extension methods on a native chart, each of which builds one kind of chart graph and fills it
 * from the chart. Every method follows the same order: get the chart's managed model, build the
 * empty graph around it, wrap it in a ChartDeserializer with layout rules off, run Deserialize and
 * return the filled graph. No property handlers are registered, and the deserializer's default
 * settings apply. Apart from ToChartGraph, callers supply the factory delegates that turn chart
 * items into their own vertex and edge types.
 */
using Interop.i2NotebookData;

using i2.Notebook;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Charts
{
	public static class ChartGraphExtensions
	{
		/// <summary>
		/// Builds its own vertex and edge factories on the chart. Their CreateVertex and CreateEdge
		/// methods are wrapped in the generic factory delegates that the deserializer takes.
		/// </summary>
		public static ChartGraph ToChartGraph(this LNChart chart, bool directed)
		{
			var vertexFactory = new ChartVertexFactory(chart);
			// The edge factory keeps its defaults here: undirected links, hidden labels and
			// sequential ids.
			var edgeFactory = new ChartEdgeFactory(chart);

            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new ChartGraph(chartModel, directed);

			// chartGraph already holds the chart model, and the deserializer reads that model from
			// it.
			var deserializer = new ChartDeserializer<ChartGraph, ChartVertex, ChartEdge>(chartGraph,
				new ChartVertexFactory<ChartVertex>(vertexFactory.CreateVertex),
				new ChartEdgeFactory<ChartVertex, ChartEdge>(edgeFactory.CreateEdge));
			// Deserialize clears the graph and then fills it, so the returned graph holds only
			// what this chart yields.
			deserializer.Deserialize();

			return chartGraph;
        }

        /// <summary>
        /// The only generic variant that takes a directed flag instead of allowParallelEdges.
        /// </summary>
        public static VertexAndEdgeListChartGraph<TVertex, TEdge> ToVertexAndEdgeListChartGraph<TVertex, TEdge>(this LNChart chart, bool directed,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new VertexAndEdgeListChartGraph<TVertex, TEdge>(chartModel, directed);

            var deserializer = new ChartDeserializer<VertexAndEdgeListChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        /// <summary>
        /// allowParallelEdges goes to the graph constructor. Whether edges are built as directed or
        /// undirected is decided by the graph's IsDirected, which the deserializer checks.
        /// </summary>
        public static UChartGraph<TVertex, TEdge> ToUChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new UChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<UChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        public static DChartGraph<TVertex, TEdge> ToDChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new DChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<DChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        /// <summary>
        /// BChartGraph passes false as its base's first argument, so only parallel-edge permission
        /// varies here.
        /// </summary>
        public static BChartGraph<TVertex, TEdge> ToBChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new BChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<BChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        public static UndirectedChartGraph<TVertex, TEdge> ToUndirectedChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
             ChartVertexFactory<TVertex> vertexFactory,
             ChartEdgeFactory<TVertex, TEdge> edgeFactory)
             where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new UndirectedChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<UndirectedChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        public static DirectedChartGraph<TVertex, TEdge> ToDirectedChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new DirectedChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<DirectedChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }

        public static BidirectionalChartGraph<TVertex, TEdge> ToBidirectionalChartGraph<TVertex, TEdge>(this LNChart chart, bool allowParallelEdges,
            ChartVertexFactory<TVertex> vertexFactory,
            ChartEdgeFactory<TVertex, TEdge> edgeFactory)
            where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
        {
            var chartModel = ManagedChartUtilities.GetChartModel(chart);

            var chartGraph = new BidirectionalChartGraph<TVertex, TEdge>(chartModel, allowParallelEdges);

            var deserializer = new ChartDeserializer<BidirectionalChartGraph<TVertex, TEdge>, TVertex, TEdge>(chartGraph,
                vertexFactory, edgeFactory);
            deserializer.Deserialize();

            return chartGraph;
        }
	}
}
