using System;
using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.Internal;
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;

namespace i2.Notebook.NuGraph.Charts
{
  public static class ManagedChartUtilities
  {
    public static IChartModel GetChartModel(LNChart chart)
    {
      // The cast with "as" yields null if the chart is not a provider, and the call below then
      // throws.
      var ichartModelProvider = chart as Ii2ChartModelProvider;
      IChartModel chartModel = null;
      // simply an "out param" for use with legacy method
      IntPtr getChartModelHandler = System.Runtime.InteropServices.Marshal.
        GetFunctionPointerForDelegate(
          new GetChartModelHandler(
            delegate(IChartModel _chartModel)
            {
              chartModel = _chartModel;
            }));
      // The callback runs synchronously inside this call, so chartModel is set by the time it is
      // returned; if the callback never fires, null is returned. The pointer is passed whole, so
      // it holds in a 64-bit process too.
      ichartModelProvider.GetChartModel(getChartModelHandler);
      return chartModel;
    }

    public static LNEnd GetLNEnd(LNChart chart, EndModel endModel)
    {
      var itemID = (int)endModel.ItemId;
      var chartItem = chart.FindChartItemById(itemID);
      // Returns null when the ID is not found or the item is not an end.
      return chartItem as LNEnd;
    }

    public static LNLink GetLNLink(LNChart chart, LinkModel linkModel)
    {
      var itemID = (int)linkModel.ItemId;
      var chartItem = chart.FindChartItemById(itemID);
      return chartItem as LNLink;
    }

    public static LNConnection GetLNConnection(LNChart chart, LinkModel linkModel)
    {
      return GetLNLink(chart, linkModel).Connection;
    }

    /// <summary>
    /// Gets the visible end models of the chart model as a list, optionally sorted
    /// by item ID.
    /// </summary>
    /// <param name="chartModel"></param>
    /// <param name="ordered"></param>
    /// <returns></returns>
    public static List<EndModel> GetEndModels(IChartModel chartModel, bool ordered)
    {
      var result = new List<EndModel>();

      foreach (var endModel in chartModel.Ends)
      {
        if (endModel.IsVisible)
        {
          result.Add(endModel);
        }
      }

      if (ordered)
      {
        result.Sort(CompareEndModelsById);
      }

      return result;
    }

    public static int CompareEndModelsById(EndModel end1, EndModel end2)
    {
      return ((int)end1.ItemId).CompareTo((int)end2.ItemId);
    }

    public static string GetTypeName(EndModel endModel)
    {
      var typeName = "";
      var typeModel = endModel.Type;
      if (typeModel != null)
      {
        typeName = typeModel.Name;
      }
      return typeName;
    }

    public static int CompareChartVerticesByTypeAndLabel(
      ChartVertex vertexA, ChartVertex vertexB)
    {
      var endModelA = vertexA.ChartEndModel;
      var endModelB = vertexB.ChartEndModel;

      // Stay on the same plane
      var result = ((int)endModelA.Representation -
                    (int)endModelB.Representation);

      if (result == 0)
      {
        // Sort into alphabetical order by type name then label and then item ID.
        // Entities with or without images are grouped together based on entity
        // type/label.  Text entities are listed last as they have no type.
        result = String.Compare(GetTypeName(endModelA), GetTypeName(endModelB),
                                StringComparison.CurrentCultureIgnoreCase);
        if (result == 0)
        {
          result = String.Compare(endModelA.Label, endModelB.Label,
                                  StringComparison.CurrentCultureIgnoreCase);
          if (result == 0)
          {
            // Ensure that truly identical entities are also sorted.

            var itemIdA = (int)endModelA.ItemId;
            var itemIdB = (int)endModelB.ItemId;
            // Explicit comparison is used here, so the final tie-break cannot overflow.
            if (itemIdA < itemIdB)
            {
              result = -1;
            }
            else if (itemIdA > itemIdB)
            {
              result = 1;
            }
          }
        }
      }

      return result;
    }

    public static List<LinkModel> GetLinkModels(IChartModel chartModel, bool ordered)
    {
      // First collect shown links, then if sorting, sort them.

      var result = new List<LinkModel>();

      foreach (var linkModel in chartModel.Links)
      {
        if (linkModel.IsVisible)
        {
          result.Add(linkModel);
        }
      }

      if (ordered)
      {
        result.Sort(CompareLinkModelsByEndId);
      }

      return result;
    }

    public static int CompareLinkModelsByEndId(LinkModel link1, LinkModel link2)
    {
      // Links joining the same pair of ends in the same orientation compare equal, so their order
      // after sorting is not fixed.
      var result = ((int)link1.EndA.ItemId).CompareTo((int)link2.EndA.ItemId);
      if (result == 0)
      {
        result = ((int)link1.EndB.ItemId).CompareTo((int)link2.EndB.ItemId);
      }
      return result;
    }
  }
}
