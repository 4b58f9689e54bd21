using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms
{
	/// <summary>
	/// An algorithm run over one graph; Compute runs the concrete InternalCompute.
	/// </summary>
	public abstract class AlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly TGraph mVisitedGraph;

		protected AlgorithmBase(TGraph graph)
		{
			mVisitedGraph = graph;
		}

		public TGraph VisitedGraph
		{
			get { return mVisitedGraph; }
		}

		public void Compute()
		{
			InternalCompute();
		}

		protected abstract void InternalCompute();
	}
}
