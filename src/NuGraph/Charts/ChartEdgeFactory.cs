/*
 * Creates ChartEdge objects for a chart in two ways. One adds a new native link between two
 * vertices' ends and wraps its link model. The other wraps an existing link model. A single
 * counter, mSeqId, feeds both paths, so each generated sequential id takes the next number, "e1",
 * "e2" and so on. The DirectedLinks, ShowLinkLabels and EdgeIdType settings affect edges created
 * after they are set.
 */
using System;

using Interop.i2NotebookData;

using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Charts
{
	public sealed class ChartEdgeFactory : IEdgeFactory<ChartVertex, ChartEdge>, IIdentifiableEdgeFactory<ChartVertex, ChartEdge>, IChartEdgeFactory<ChartVertex, ChartEdge>
	{
		private LNChart mChart;
		private IChartModel mChartModel;
		private LNLinkStyle mLinkStyle;

		private bool mDirectedLinks;
		private bool mShowLinkLabels;

		private ChartItemIdType mEdgeIdType;

		private int mSeqId;

		public bool DirectedLinks
		{
			get
			{
				return mDirectedLinks;
			}
			set
			{
				mDirectedLinks = value;
			}
		}

		public bool ShowLinkLabels
		{
			get
			{
				return mShowLinkLabels;
			}
			set
			{
				mShowLinkLabels = value;
			}
		}

		public ChartItemIdType EdgeIdType
		{
			get
			{
				return mEdgeIdType;
			}
			set
			{
				mEdgeIdType = value;
			}
		}

		/// <summary>
		/// Uses the chart's current link style for every link this factory creates.
		/// </summary>
		public ChartEdgeFactory(LNChart chart)
			: this(chart, chart.CurrentLinkStyle)
		{
		}

		public ChartEdgeFactory(LNChart chart, LNLinkStyle linkStyle)
		{
			this.mChart = chart;
			this.mChartModel = ManagedChartUtilities.GetChartModel(chart);
			this.mLinkStyle = linkStyle;
			this.mDirectedLinks = false;
			this.mShowLinkLabels = false;
			// Defaults: undirected links, hidden labels and sequential ids.
			this.mEdgeIdType = ChartItemIdType.SeqId;
			this.mSeqId = 0;
		}

		public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2)
		{
			var id = GetNextSeqId();
			return CreateEdge(v1, v2, id);
		}

		/// <summary>
		/// The id is also used as the new native link's label. The link's model is then looked up
		/// in the chart model by its native item id.
		/// </summary>
		public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2, string id)
		{
			var lnLink = CreateLink(v1, v2, id);
            IntPtr nativeItemId = (IntPtr)lnLink.Id;
			var linkModel = mChartModel.Links[nativeItemId];
			return new ChartEdge(id, v1, v2, linkModel);
		}

		public ChartEdge CreateEdge(ChartVertex v1, ChartVertex v2, LinkModel linkModel)
		{
			// No native link is created here, and the id is chosen according to EdgeIdType.
			string id = GetLinkId(linkModel);
			return new ChartEdge(id, v1, v2, linkModel);
		}

		private LNLink CreateLink(ChartVertex v1, ChartVertex v2, string label)
		{
			LNEnd end1 = ManagedChartUtilities.GetLNEnd(mChart, v1.ChartEndModel);
			LNEnd end2 = ManagedChartUtilities.GetLNEnd(mChart, v2.ChartEndModel);

			LNLink link = mChart.CreateLink(mLinkStyle, end1, end2, label);

			ArrowStyle arrowStyle = ArrowStyle.ArrowStyleNone;
			if (mDirectedLinks)
			{
				// The arrow points at v2's end; the chart may store the ends swapped, so the
				// link's own ends are checked to pick End1 or End2.
				arrowStyle = end2 == link.End2 ? ArrowStyle.ArrowStyleEnd2 : ArrowStyle.ArrowStyleEnd1;
			}

			// Arrow and label visibility are set on the link's style, and the style is then
			// assigned back to the link.
			var linkStyle = (LNLinkStyle)link.Style;
			linkStyle.ArrowStyle = arrowStyle;
            linkStyle.set_SubItemVisible(SubItem.SubItemLabel, mShowLinkLabels);

			link.Style = linkStyle;

			return link;
		}

		/// <summary>
		/// ItemLabel uses the link label and falls back to the next sequential id when the label
		/// has no text. ItemIdentity and ItemId both give "e" plus the item id, so item 42 gives
		/// "e42". SeqId and any other value take the next sequential id.
		/// </summary>
		private string GetLinkId(LinkModel linkModel)
		{
			string id = "";
			switch (mEdgeIdType)
			{
			case ChartItemIdType.ItemLabel:
				id = linkModel.Label;
				if (id == "")
				{
					id = GetNextSeqId();
				}
				break;
			case ChartItemIdType.ItemIdentity:
			case ChartItemIdType.ItemId:
				int itemId = (int)linkModel.ItemId;
				id = "e" + itemId.ToString();
				break;
			case ChartItemIdType.SeqId:
			default:
				id = GetNextSeqId();
				break;
			}
			return id;
		}
		
		/// <summary>
		/// The counter is incremented first, so the first id is "e1".
		/// </summary>
		private string GetNextSeqId()
		{
			++mSeqId;
			return "e" + mSeqId.ToString();
		}
	}
}
