using System;

using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Layout.Algorithms
{
	/// <summary>
	/// A layout algorithm computing into its own Layout. A concrete algorithm calls
	/// OnIterationEnded after each step so a caller can follow the intermediate layouts.
	/// </summary>
	public abstract class LayoutAlgorithmBase<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly Layout<TVertex, TEdge> mLayout;

		protected LayoutAlgorithmBase(TGraph graph)
			: base(graph)
		{
			mLayout = new Layout<TVertex, TEdge>();
		}

		public Layout<TVertex, TEdge> Layout
		{
			get { return mLayout; }
		}

		public event EventHandler IterationEnded;

		protected void OnIterationEnded()
		{
			var handler = IterationEnded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
