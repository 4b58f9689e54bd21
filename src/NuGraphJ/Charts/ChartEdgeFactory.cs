using System;
using System.Linq;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using Interop.i2NotebookData;
using i2.Notebook.Internal;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Charts;

namespace i2.Notebook.NuGraphJ.Charts
{
    public sealed class ChartEdgeFactory : IEdgeFactory<ChartVertex, ChartEdge>, IIdentifiableEdgeFactory<ChartVertex, ChartEdge>, IChartEdgeFactory<ChartVertex, ChartEdge>
    {
        private LNChart                 mChart;
        private IChartModel             mChartModel;
        private LNLinkStyle             mLinkStyle;
        private bool                    mDirectedLinks;
        private bool                    mShowLinkLabels;
        private ChartItemIdType         mEdgeIdType;
        private int                     mSeqId;

        public bool DirectedLinks
        {
            get { return mDirectedLinks; }
            set { mDirectedLinks = value; }
        }

        public bool ShowLinkLabels
        {
            get { return mShowLinkLabels; }
            set { mShowLinkLabels = value; }
        }

        public ChartItemIdType EdgeIdType
        {
            get { return mEdgeIdType; }
            set { mEdgeIdType = value; }
        }

        public ChartEdgeFactory(LNChart chart)
            : this(chart, chart.CurrentLinkStyle)
        {
        }

        public ChartEdgeFactory(LNChart chart, LNLinkStyle linkStyle)
        {
            mChart = chart;
            mChartModel = ManagedChartUtilities.GetChartModel(chart);
            mLinkStyle = linkStyle;
            mDirectedLinks = false;
            mShowLinkLabels = false;
            mEdgeIdType = ChartItemIdType.SeqId;
            mSeqId = 0;
        }

        public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2)
        {
            string id = GetNextSeqId();
            return CreateEdge(v1, v2, id);
        }

        /// <summary>
        /// This creates a real link in the notebook chart before the edge object exists. The id is
        /// also used as the link label.
        /// </summary>
        public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2, string id)
        {
            // Create the edge in the notebook
            LNLink link = CreateLink(v1, v2, id);

            // We created this link, so we know the mapping is safe.
            IntPtr ptr = new IntPtr(link.Id);
            // The model is looked up by the new link's id, which must already be registered in the
            // chart model.
            LinkModel linkModel = mChartModel.Links[ptr];

            // Create the edge object.
            return new ChartEdge(id, v1, v2, linkModel);
        }

        public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2, LinkModel linkModel)
        {
            // Derive the id from the link.
            string id = GetLinkId(linkModel);
            return new ChartEdge(id, v1, v2, linkModel);
        }

        private LNLink CreateLink(ChartVertex v1, ChartVertex v2, string label)
        {
            // Get the notebook wrappers corresponding to the end model objects.
            LNEnd e1 = ManagedChartUtilities.GetLNEnd(mChart, v1.ChartEndModel);
            LNEnd e2 = ManagedChartUtilities.GetLNEnd(mChart, v2.ChartEndModel);

            // Create the link.
            LNLink link = mChart.CreateLink(mLinkStyle, e1, e2, label);

            // Set the direction.
            ArrowStyle arrowStyle = ArrowStyle.None;
            if (mDirectedLinks)
            {
                // The arrow is placed at whichever of the link's ends corresponds to v2, so the
                // arrow always points from v1 to v2 regardless of how the link orders its ends.
                bool v2IsEnd2 = (e2 == link.End2);
                arrowStyle = v2IsEnd2 ? ArrowStyle.End : ArrowStyle.Start;
            }
                
            // Get the link style.
            LNLinkStyle linkStyle = (LNLinkStyle) link.Style;

            // Set the arrow style and link label visibility.
            linkStyle.ArrowStyle = arrowStyle;
            // Writing the style back is what applies the arrow and label changes. Changing only
            // the fetched copy would leave the link unchanged.
            linkStyle.set_SubItemVisible(SubItem.LinkLabelText, mShowLinkLabels);
            link.Style = linkStyle;

            return link;
        }


        /// <summary>
        /// ItemLabel falls back to a sequence id for unlabelled links, so ids may collide with
        /// sequence ids or with duplicate labels. ItemId and ItemIdentity both give "e" plus the
        /// item id, for example "e42".
        /// </summary>
        private string GetLinkId(LinkModel linkModel)
        {
            // Determine the id based on the EdgeIdType.
            string id = "";
            switch (mEdgeIdType)
            {
                case ChartItemIdType.ItemLabel:
                    id = linkModel.Label;
                    if (id == "")
                        id = GetNextSeqId();
                    break;
                case ChartItemIdType.ItemId:
                case ChartItemIdType.ItemIdentity:
                    int iId = (int)linkModel.ItemId;
                    id = "e" + iId.ToString();
                    break;
                case ChartItemIdType.SeqId:
                default:
                    id = GetNextSeqId();
                    break;
            }
            return id;
        }

        /// <summary>
        /// Ids start at "e1" and are counted per factory instance, so two factories can produce the
        /// same ids.
        /// </summary>
        private string GetNextSeqId()
        {
            mSeqId++;
            return "e" + mSeqId.ToString();
        }
    }
}
