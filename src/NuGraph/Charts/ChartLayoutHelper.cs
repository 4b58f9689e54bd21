/*
 * Holds a native chart, its model, a layout algorithm and an animation mode. Run uses the mode to
 * choose how the layout is carried out and then arranges the chart's link labels.
 */
using Interop.i2NotebookData;

using i2.Notebook;

using i2.Notebook.Internal.Models;

using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Layout.Algorithms;
using i2.Notebook.NuGraph.Serialization;

namespace i2.Notebook.NuGraph.Charts
{
	public partial class ChartLayoutHelper<TGraph, TVertex, TEdge, TAlgorithm>
		where TGraph : IChartGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TVertex : IChartVertex where TEdge : IChartEdge<TVertex>
		where TAlgorithm : LayoutAlgorithmBase<TGraph, TVertex, TEdge>

	{
		private LNChart chart;
        private IChartModel chartModel;

		private TAlgorithm mAlgorithm;

		private ChartAnimationMode mAnimationMode;

		/// <summary>
		/// None lays out directly, while Smooth and Internal animate. Any other mode runs no
		/// layout, but link labels are still arranged afterwards on every call.
		/// </summary>
		public void Run()
		{
			switch (mAnimationMode)
			{
			case ChartAnimationMode.None:
				DoLayout();
				break;
			case ChartAnimationMode.Smooth:
				this.DoSmoothAnimation();
				break;
			case ChartAnimationMode.Internal:
				DoInternalAnimation();
				break;
			}

            ChartUtilities.ArrangeLinkLabels(chart);
		}
	}
}
