/*
 * Makes chart vertices in two ways: by placing a new icon on the chart and wrapping its end model,
 * or by wrapping an end model that already exists. The id of a wrapped end depends on
 * VertexIdType, which should be set before those calls. One counter, mSeqId, feeds both the
 * no-argument CreateVertex and the fallback ids. So ids from both routes share one sequence.
 */
using System;

using Interop.i2NotebookData;

using i2.Notebook.Internal.Models;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Charts
{
  public sealed class ChartVertexFactory :
    IVertexFactory<ChartVertex>,
    IIdentifiableVertexFactory<ChartVertex>,
    IChartVertexFactory<ChartVertex>
  {
    private LNChart mChart;

    private IChartModel mChartModel;

    private LNIconStyle mIconStyle;

    private ChartItemIdType mVertexIdType;

    /// <summary>
    /// For SeqId sequential IDs starting from "v1".
    /// </summary>
    private int mSeqId;

    /// <summary>
    /// Only CreateVertex(EndModel) reads this. It defaults to ItemLabel.
    /// </summary>
    public ChartItemIdType VertexIdType
    {
      get { return mVertexIdType; }
      set { mVertexIdType = value; }
    }

    public ChartVertexFactory(LNChart chart) : this(chart, chart.CurrentIconStyle)
    {
    }

    public ChartVertexFactory(LNChart chart, LNIconStyle iconStyle)
    {
      mChart = chart;
      mChartModel = ManagedChartUtilities.GetChartModel(chart);
      mIconStyle = iconStyle;

      mVertexIdType = ChartItemIdType.ItemLabel;
      mSeqId = 0;
    }

    /// <summary>
    /// Creates a vertex on the chart labelled with the next sequential ID and
    /// returns it.
    /// </summary>
    /// <returns></returns>
    public ChartVertex CreateVertex()
    {
      var id = GetNextSeqId();
      return CreateVertex(id);
    }

    /// <summary>
    /// Creates an initially labelled vertex on the chart with the specified label
    /// and returns it.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ChartVertex CreateVertex(string id)
    {
      var icon = mChart.CreateIcon(mIconStyle, 0, 0, id, id);
      // The new icon's Id is cast to IntPtr so it can look up the matching end in the chart
      // model's Ends.
      var itemId = (IntPtr)icon.Id;
      var endModel = mChartModel.Ends[itemId];
      return new ChartVertex(id, endModel);
    }

    public ChartVertex CreateVertex(EndModel endModel)
    {
      var id = GetEndId(endModel);
      return new ChartVertex(id, endModel);
    }

    private string GetEndId(EndModel endModel)
    {
      string id = "";
      switch (mVertexIdType)
      {
        case ChartItemIdType.ItemIdentity:
          {
            var chartEnd = ManagedChartUtilities.GetLNEnd(mChart, endModel);
            var entity = chartEnd as LNEntity;
            id = entity.Identity;
            break;
          }

        case ChartItemIdType.ItemLabel:
          {
            id = endModel.Label;
            // Labels are used as they stand, so two ends with the same label get the same id. Only
            // an empty label draws from the counter.
            if (id == "")
            {
              id = GetNextSeqId();
            }
            break;
          }

        case ChartItemIdType.ItemId:
          {
            // An end whose ItemId is 42 gets "v42". This is the same form that the sequence ids
            // use.
            var itemId = (int)endModel.ItemId;
            id = "v" + itemId;
            break;
          }

        case ChartItemIdType.SeqId:
        default:
          {
            id = GetNextSeqId();
            break;
          }
      }
      return id;
    }

    private string GetNextSeqId()
    {
      // The counter is never reset, so the first call on a factory gives "v1", the next "v2", and
      // so on.
      mSeqId = (mSeqId + 1);
      return "v" + mSeqId;
    }
  }
}
