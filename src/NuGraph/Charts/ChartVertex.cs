using System;

using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Charts
{
  /// <summary>
  /// Wraps a chart EndModel as a graph vertex. The ID is fixed at construction, while Label is read
  /// live from the model.
  /// </summary>
  public class ChartVertex : IChartVertex, IIdentifiable,
                             IComparable<ChartVertex>,
                             i2.Notebook.NuGraphJ.Charts.IChartVertex
  {
    private readonly string mID;

    private readonly EndModel mEndModel;

    public ChartVertex(string id, EndModel endModel)
    {
      mID = id;
      mEndModel = endModel;
    }

    public IChartModel ChartModel
    {
      get { return mEndModel.ChartModel; }
    }

    public EndModel ChartEndModel
    {
      get { return mEndModel; }
    }

    public string Label
    {
      get { return mEndModel.Label; }
    }

    /// <summary>
    /// For assisting with debugging, in such cases as when viewing a collection of
    /// vertices in Visual Studio.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return Label;
    }

    public string ID
    {
      get { return mID; }
    }

    /// <summary>
    /// Gets a value indicating whether this ChartVertex is selected.
    /// </summary>
    /// <value>
    /// <c>true</c> if selected; otherwise, <c>false</c>.
    /// </value>
    public bool IsSelected
    {
      get { return mEndModel.IsSelected; }
    }

    /// <summary>
    /// Less then 0, 0 or greater than 0 if this vertex is sorted before,
    /// the same as, or after another vertex.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public int CompareTo(ChartVertex other)
    {
      int id = (int)mEndModel.ItemId;
      int otherId = (int)other.ChartEndModel.ItemId;
      // A null other throws.
      return id.CompareTo(otherId);
    }
  }
}
