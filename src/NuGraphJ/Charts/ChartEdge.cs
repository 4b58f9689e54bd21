using System;
using i2.Notebook.Internal;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public class ChartEdge : Edge<ChartVertex>, IChartEdge<ChartVertex>, INgIdentifiable, IComparable<ChartEdge>
    {
        private readonly string                 mID;
        private readonly LinkModel              mLinkModel;

        public ChartEdge(string id, ChartVertex v1, ChartVertex v2, LinkModel linkModel)
            : base(v1, v2)
        {
            mID = id;
            mLinkModel = linkModel;
        }

        public IChartModel ChartModel
        {
            get { return mLinkModel.ChartModel; }
        }

        public LinkModel ChartLinkModel
        {
            get { return mLinkModel; }
        }

        public string Label
        {
            get { return mLinkModel.Label; }
        }

        /// <summary>
        /// Returns the link label
        /// </summary>
        public override string ToString()
        {
            return Label;
        }

        #region INgIdentifiable Members

        /// <summary>
        /// Gets the identifier assigned to the edge when it was created.
        /// </summary>
        public string ID
        {
            get { return mID; }
        }

        /// <summary>
        /// Gets whether the underlying chart link is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return mLinkModel.IsSelected; }
        }

        #endregion

        #region IComparable<ChartEdge> Members

        /// <summary>
        /// Orders edges by the link's item id.
        /// </summary>
        public int CompareTo(ChartEdge other)
        {
            // assume that the Item Id implements the IntPtr <=> Int conversion.
            int id = (int) mLinkModel.ItemId;
            int otherId = (int) other.ChartLinkModel.ItemId;
            return id.CompareTo(otherId);
        }

        #endregion
    }
}
