/*
 * Wraps a chart link model as a graph edge between two chart vertices and carries a string ID
 * supplied by the caller. Label, selection and chart model are read live from the link model, and
 * edges are ordered by the link's item id.
 */
using System;

using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Representations;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Charts
{
	public class ChartEdge : Edge<ChartVertex>, IChartEdge<ChartVertex>, IIdentifiable, IComparable<ChartEdge>
	{
		private readonly LinkModel mLinkModel;
        private readonly string mID;

		/// <summary>
		/// The ID is stored as given, separately from the link's label and item id.
		/// </summary>
		public ChartEdge(string id, ChartVertex v1, ChartVertex v2, LinkModel linkModel)
			: base(v1, v2)
		{
            this.mID = id;
			this.mLinkModel = linkModel;
		}

		public IChartModel ChartModel
		{
			get
			{
				return this.mLinkModel.ChartModel;
			}
		}

        public LinkModel ChartLinkModel
        {
            get
            {
                return this.mLinkModel;
            }
        }

		public string Label
		{
			get
			{
				return this.mLinkModel.Label;
			}
		}

		/// <summary>
		/// Returns the link label, so edges with equal labels print the same.
		/// </summary>
		override public string ToString()
		{
			return Label;
		}

        public string ID
        {
            get { return this.mID; }
        }

        public bool IsSelected
        {
            get
            {
                return this.mLinkModel.IsSelected;
            }
        }

        /// <summary>
        /// Orders edges by the link's native item id, the chart's int item id.
        /// </summary>
        public int CompareTo(ChartEdge other) {
            // other must not be null, because its link model is read directly.
            var thisId = (int)this.mLinkModel.ItemId;
            var otherId = (int)other.ChartLinkModel.ItemId;
            return thisId.CompareTo(otherId);
        }
	}
}
