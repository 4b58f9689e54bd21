using System;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms
{
    /// <summary>
    /// An algorithm run over one graph. Compute checks the cancellation token before it starts.
    /// </summary>
    public abstract class GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly TGraph                 mVisitedGraph;
        private readonly NgCancellationToken    mCancelToken;

        protected GraphAlgorithmBase(TGraph graph, NgCancellationToken cancelToken)
        {
            mVisitedGraph = graph;
            mCancelToken = cancelToken;
        }

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Runs InternalCompute, or throws OperationCanceledException without running it once the
        /// token is cancelled.
        /// </summary>
        public void Compute()
        {
            if (mCancelToken.IsCancellationRequested)
                throw new OperationCanceledException(mCancelToken.Token);
            InternalCompute();
        }

        protected abstract void InternalCompute();
    }
}
