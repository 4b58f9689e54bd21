using System.Collections.Generic;

using Interop.i2NotebookData;

using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Graphs.Concepts;


namespace i2.Notebook.NuGraphJ.Charts
{
  /// <summary>
  /// This class serializes a graph to a Chart instance.
  /// </summary>
  /// <typeparam name="TGraph">A chart-based graph.</typeparam>
  /// <typeparam name="TVertex">A chart-based vertex.</typeparam>
  /// <typeparam name="TEdge">A chart-based edge.</typeparam>
  public sealed partial class ChartSerializer<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>,
                   IEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Gets the visited graph.
    /// </summary>
    /// <remarks>
    /// This <see cref="ChartSerializer{TGraph,TVertex,TEdge}"/> serializes
    /// <see cref="VisitedGraph"/> to the chart.
    /// </remarks>
    public TGraph VisitedGraph { get; private set; }
    /// <summary>
    /// Gets the visited layout.
    /// </summary>
    public Layout<TVertex, TEdge> VisitedLayout { get; private set; }
    /// <summary>
    /// Gets the target Chart instance.
    /// </summary>
    public LNChart Chart { get; private set; }
    /// <summary>
    /// Gets or sets whether to add link labels to the chart.
    /// </summary>
    /// <remarks>
    /// This property determines whether <see cref="ChartSerializer{TGraph,TVertex,TEdge}"/>
    /// should add labels to the chart links.  They must exist in the graph first.
    /// <para>
    /// The default value is true, so link labels will be added.  If the graph has no
    /// link labels, no labels will appear anyway.
    /// </para>
    /// </remarks>
    public bool ShowLinkLabels { get; set; }
    /// <summary>
    /// Gets or sets a flag whether properties that do not exist in the graph
    /// should still appear as attribute values and their defaults are serialized.
    /// </summary>
    /// <remarks>
    /// There may be chart attribute classes that are unknown to the serializer,
    /// usually because they have just been added to the chart.  Using the 
    /// standard serializer, the values of those unknown attribute classes will
    /// be copied to the attributes of the serialized vertices and edges.
    /// To produce the same behavior with the NuGraph2 serializer, use the attribute handlers
    /// supplied by <see cref="ChartSerializerUtilities.AddUnknownAttributeHandlers"/>.
    /// When this property is true, missing graph properties are serialized with their
    /// default chart attribute values.
    /// To reproduce the simple NuGraph1 behavior, wherein chart attribute values are
    /// never changed, set this property to true and ensure that the vertex and edge
    /// attributes are serialized in the same order as the Chart attribute classes.
    /// </remarks>
    public bool SerializeMissingPropertiesAsDefault { get; set; }
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ChartSerializer{TGraph,TVertex,TEdge}"/> class.
    /// </summary>
    /// <param name="visitedGraph">A visited graph.</param>
    /// <param name="vertexIdentities">Names the vertexes.</param>
    /// <param name="edgeIdentities">Names the edges.</param>
    /// <param name="chart">The chart to draw into.</param>
    public ChartSerializer(TGraph visitedGraph,
                           VertexIdentity<TVertex> vertexIdentities,
                           EdgeIdentity<TVertex, TEdge> edgeIdentities,
                           LNChart chart)
      : this(visitedGraph, null, vertexIdentities, edgeIdentities, chart)
    {
    }
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ChartSerializer{TGraph,TVertex,TEdge}"/> class.
    /// </summary>
    /// <param name="visitedGraph">A visited graph.</param>
    /// <param name="visitedLayout">A layout of the visited graph.</param>
    /// <param name="vertexIdentities">Names the vertexes.</param>
    /// <param name="edgeIdentities">Names the edges.</param>
    /// <param name="chart">The chart to draw into.</param>
    public ChartSerializer(TGraph visitedGraph,
                           Layout<TVertex, TEdge> visitedLayout,
                           VertexIdentity<TVertex> vertexIdentities,
                           EdgeIdentity<TVertex, TEdge> edgeIdentities,
                           LNChart chart)
    {
      this.VisitedGraph = visitedGraph;
      this.VisitedLayout = visitedLayout;
      this.Chart = chart;
      // Defaults: link labels are shown and missing properties are written as defaults. Both can
      // be changed before Serialize is called.
      this.ShowLinkLabels = true;

      mVertexIdentities = vertexIdentities;
      mEdgeIdentities   = edgeIdentities;
      // by default NuGraph 1.x behavior replacing attributes with their
      // defaults.
      SerializeMissingPropertiesAsDefault = true;
      // Handler and attribute-class lists are parallel. Entry j of one always matches entry j of
      // the other, because both Add methods append to the two lists together.
      mVertexAttributeHandlers = new List<PropertyHandler<TVertex>>();
      mVertexAttributeClasses  = new List<LNAttributeClass>();
      mEdgeAttributeHandlers   = new List<PropertyHandler<TEdge>>();
      mEdgeAttributeClasses    = new List<LNAttributeClass>();

      // the label handlers are not yet known--they will be
      // set when the element handlers are added using AddElementHandlers.
      mVertexLabelHandler = null;
      mVertexSelectionHandler = null;
      mVertexDateTimeHandler = null;
      mEdgeLabelHandler = null;
      mEdgeSelectionHandler = null;
      mEdgeDateTimeHandler = null;
    }
    public void AddVertexAttributeHandler(PropertyHandler<TVertex> handler)
    {
      mVertexAttributeHandlers.Add(handler);
      // A null attribute class is stored when the chart has no matching or compatible class. The
      // serializer then skips the handler, except for the @DateTime case.
      LNAttributeClass attClass = FindAttributeClass(handler.Name, handler.ValueType);
      mVertexAttributeClasses.Add(attClass);
    }
    public void AddEdgeAttributeHandler(PropertyHandler<TEdge> handler)
    {
      mEdgeAttributeHandlers.Add(handler);
      LNAttributeClass attClass = FindAttributeClass(handler.Name, handler.ValueType);
      mEdgeAttributeClasses.Add(attClass);
    }
    LNAttributeClass FindAttributeClass(string propName, PropertyType propType)
    {
      LNAttributeClass attClass = Chart.AttributeClasses.Find(propName);

      // if the chart property type is not compatible with the NuGraph2 data type
      // return null.  This will have the desired effect of ignoring this attribute.
      // it is either a pseudo-attribute like (@DateTime) or is being
      // ignored by Chart deliberately if the chart attribute types are incompatible,
      // e.g.  on load NuGraph1 converted an int attribute to string because it could
      // not parse some data values into ints.
      if (attClass != null && !CompatibleTypes(propType, attClass.Type))
        attClass = null;
      return attClass;
    }
    /// <summary>
    /// Only the listed pairs count as compatible. Any other PropertyType is never compatible.
    /// </summary>
    bool CompatibleTypes(PropertyType propType, AttributeType attType)
    {
      bool compatible = false;
      switch (propType)
      {
      case PropertyType.AsString:
        compatible = attType == AttributeType.chString;
        break;
      case PropertyType.AsInt:
        compatible = attType == AttributeType.Number;
        break;
      case PropertyType.AsBool:
        compatible = attType == AttributeType.chBoolean;
        break;
      case PropertyType.AsDateTime:
        compatible = attType == AttributeType.chDateTime;
        break;
      }
      return compatible;
    }
    /// <summary>
    /// Gets or sets the vertex label handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if labels are to be serialized.
    /// It may be useful to add this handler to the normal attribute handlers as well.
    /// </remarks>
    public PropertyHandler<TVertex> VertexLabelHandler
    {
      get { return mVertexLabelHandler; }
      set { mVertexLabelHandler = value; }
    }
    /// <summary>
    /// Gets or sets the vertex selection handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if vertex selection is to be serialized.
    /// </remarks>
    public PropertyHandler<TVertex> VertexSelectionHandler
    {
      get { return mVertexSelectionHandler; }
      set { mVertexSelectionHandler = value; }
    }
    /// <summary>
    /// Gets or sets the vertex date/time handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if date/time is to be serialized.
    /// </remarks>
    public PropertyHandler<TVertex> VertexDateTimeHandler
    {
      get { return mVertexDateTimeHandler; }
      set { mVertexDateTimeHandler = value; }
    }
    /// <summary>
    /// Gets or sets the edge label handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if labels are to be serialized.
    /// It may be useful to add this handler to the normal attribute handlers as well.
    /// </remarks>
    public PropertyHandler<TEdge> EdgeLabelHandler
    {
      get { return mEdgeLabelHandler; }
      set { mEdgeLabelHandler = value; }
    }
    /// <summary>
    /// Gets or sets the edge selection handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if edge selection is to be serialized.
    /// </remarks>
    public PropertyHandler<TEdge> EdgeSelectionHandler
    {
      get { return mEdgeSelectionHandler; }
      set { mEdgeSelectionHandler = value; }
    }
    /// <summary>
    /// Gets or sets the edge date/time handler.
    /// </summary>
    /// <remarks>
    /// This property must be set prior to serialization if time is to be serialized.
    /// </remarks>
    public PropertyHandler<TEdge> EdgeDateTimeHandler
    {
      get { return mEdgeDateTimeHandler; }
      set { mEdgeDateTimeHandler = value; }
    }
    /// <summary>
    /// Serializes the visited graph to the chart.
    /// </summary>
    public void Serialize()
    {
      // An empty graph returns before redraw is suspended, so the chart is left untouched.
      if (VisitedGraph.VertexCount == 0)
        return;
      // serialize the nodes first
      Chart.SuspendRedraw();
      try
      {
        Dictionary<TVertex, LNEnd> vChartEnd = CreateChartEnds();

        // serialize the links second
        CreateChartLinks(vChartEnd);
      }
      finally
      {
        Chart.ResumeRedraw();
      }
    }
    Dictionary<TVertex, LNEnd> CreateChartEnds()
    {
      TGraph graph = this.VisitedGraph;
      Layout<TVertex, TEdge> layout = this.VisitedLayout;
      // create a chart entity for each vertex and draw them at their
      // computed geometry.
      var vertexToChartEnd = new Dictionary<TVertex, LNEnd>(graph.VertexCount);
      foreach (TVertex v in graph.Vertices)
      {
        string identity = mVertexIdentities(v);
        // create the chart end
        LNEnd chartEnd = this.Chart.CreateIcon(this.Chart.CurrentIconStyle, 0, 0, identity, identity);
        // map it to the graph's vertex for later adding connections.
        vertexToChartEnd.Add(v, chartEnd);
        // add any attributes the user deemed important.
        AddChartEndAttributes(v, chartEnd);
        if (layout != null)
        {
          // set the chart end's geometry
          VertexGeometry vg = layout[v];
          DrawLNEnd(chartEnd, vg);
        }
        if (mVertexLabelHandler != null)
        {
          object value = null;
          mVertexLabelHandler.TryGetRawValue(v, out value);
          // A null or empty label leaves the icon labelled by its identity. A non-empty label
          // turns LabelIsIdentity off first, so Label is shown in place of the identity.
          if (value != null)
          {
            string label = (string)value;
            if (label != "")
            {
              LNEntity ent = chartEnd as LNEntity;
              ent.LabelIsIdentity = false;
              chartEnd.Label = label;
            }
          }
        }
        if (mVertexSelectionHandler != null)
        {
          object value = null;
          mVertexSelectionHandler.TryGetRawValue(v, out value);
          // A vertex without a value gives the handler's default: not selected.
          chartEnd.Selected = (bool)value;
        }
        if (mVertexDateTimeHandler != null)
        {
          object value = null;
          mVertexDateTimeHandler.TryGetRawValue(v, out value);
          chartEnd.DateTime = (System.DateTime)value;
        }
      }
      return vertexToChartEnd;
    }
    void AddChartEndAttributes(TVertex v, LNEnd chartEnd)
    {
      // for each attribute handler, if the attribute is known use it.
      // the vertex label and selection handlers are intentionally
      // ignored because they are already in use.
      for (int j = 0; j < mVertexAttributeHandlers.Count; ++j)
      {
        LNAttributeClass attClass = mVertexAttributeClasses[j];
        if (attClass != null)
        {
          PropertyHandler<TVertex> handler = mVertexAttributeHandlers[j];
          object value = null;
          bool found = handler.TryGetRawValue(v, out value);
          // When a property is missing and SerializeMissingPropertiesAsDefault is set, the
          // handler's default for its type is written. Otherwise the attribute is left as created.
          if (found || SerializeMissingPropertiesAsDefault)
            chartEnd.set_AttributeValue(attClass, value);
        }
        else
        {
          PropertyHandler<TVertex> handler = mVertexAttributeHandlers[j];
          // '@DateTime' has a special meaning in NuGraph 1.x; in NuGraph2 is
          // more obvious with its own PropertyHandler.
          if (handler.Name == "@DateTime")
          {
            object value = null;
            bool found = handler.TryGetRawValue(v, out value);
            if (found || SerializeMissingPropertiesAsDefault)
            {
              // A value missing but still written as a default arrives as DateTime.MinValue.
              System.DateTime dateTime = (System.DateTime)value;
              chartEnd.DateTime = dateTime;
            }
          }
        }
      }
    }
    /// <summary>
    /// Same rules as AddChartEndAttributes, applied to links through the edge handler lists.
    /// </summary>
    void AddChartLinkAttributes(TEdge e, LNLink chartLink)
    {
      for (int j = 0; j < mEdgeAttributeHandlers.Count; ++j)
      {
        LNAttributeClass attClass = mEdgeAttributeClasses[j];
        if (attClass != null)
        {
          PropertyHandler<TEdge> handler = mEdgeAttributeHandlers[j];
          object value = null;
          bool found = handler.TryGetRawValue(e, out value);
          if (found || SerializeMissingPropertiesAsDefault)
            chartLink.set_AttributeValue(attClass, value);
        }
        else
        {
          PropertyHandler<TEdge> handler = mEdgeAttributeHandlers[j];
          // '@DateTime' has a special meaning in NuGraph 1.x; in NuGraph2 is
          // more obvious with its default.
          if (handler.Name == "@DateTime")
          {
            object value = null;
            bool found = handler.TryGetRawValue(e, out value);
            if (found || SerializeMissingPropertiesAsDefault)
            {
              System.DateTime dateTime = (System.DateTime)value;
              chartLink.DateTime = dateTime;
            }
          }
        }
      }
    }
    /// <summary>
    /// Draws an <see cref="LNEnd"/> in the place specified by its vertex geometry..
    /// </summary>
    /// <param name="chartEnd">The chart end to draw.</param>
    /// <param name="vg">Specifies the placement.</param>
    public static void DrawLNEnd(LNEnd chartEnd, VertexGeometry vg)
    {
      // get the node's extent; this is used to
      // compute the node's top-left corner's offset
      // from its x,y position.  The top-left corner is what
      // the MoveNode method uses.
      int x = 0;
      int y = 0;
      int width = 0;
      int height = 0;
      chartEnd.GetExtent(ref x, ref y, ref width, ref height);

      // the left-hand, top corner is where all movement refers to
      // so we need to know the relative position from this corner
      // to the chartEnd's x,y position.
      int xOffset = chartEnd.X - x;
      int yOffset = chartEnd.Y - y;

      // now move the chartEnd to its apparent position, taking
      // the offset into account.  The Layout class gives the
      // node origin at its center, not its top-left corner, so the
      // computed geometry would always be located higher and to the
      // left of its appropriate position.
      NgPoint position = vg.Position;
      int newX = (int)position.X + xOffset;
      int newY = (int)position.Y + yOffset;

      chartEnd.Move(newX, newY);
    }
    /// <summary>
    /// Draws an LNLink in the place specified by the appropriate edge geometry.
    /// </summary>
    /// <param name="chartLink">The link to draw.</param>
    /// <param name="chartEnd1">The first end of the link.</param>
    /// <param name="eg">Supplies the series of points representing the link.</param>
    public static void DrawLNLink(LNLink chartLink, LNEnd chartEnd1, EdgeGeometry eg)
    {
      LNConnection chartConnection = chartLink.Connection;
      int nCorners        = chartConnection.CornerCount;
      int nControlPoints  = eg.ControlPointCount;
      // add or remove dummy corners as needed so the number of corners agrees
      // with the number of control points
      if (nControlPoints > nCorners)
      {
        for (int i = 0; i < nControlPoints - nCorners; ++i)
          chartConnection.AddCorner(0);
      }
      else if (nControlPoints < nCorners)
      {
        for (int i = 0; i < nCorners - nControlPoints; ++i)
          chartConnection.DeleteCorner(0);
      }

      // Reversal is decided by reference comparison with End1; when reversed, control point i is
      // written to corner n-1-i.
      bool reversed = chartEnd1 != chartConnection.End1;
      for (int i = 0; i < nControlPoints; ++i)
      {
        NgPoint p  = eg.GetControlPoint(i);
        int index  = (reversed ? nControlPoints - i - 1 : i);
        LNCorner corner = chartConnection.get_Corner(index);
        corner.Move((int)p.X, (int)p.Y);
      }
    }
    readonly VertexIdentity<TVertex> mVertexIdentities;
    readonly EdgeIdentity<TVertex, TEdge> mEdgeIdentities;
    readonly List<PropertyHandler<TVertex>> mVertexAttributeHandlers;
    readonly List<LNAttributeClass> mVertexAttributeClasses;
    PropertyHandler<TVertex> mVertexLabelHandler;
    PropertyHandler<TVertex> mVertexSelectionHandler;
    PropertyHandler<TVertex> mVertexDateTimeHandler;
    readonly List<PropertyHandler<TEdge>> mEdgeAttributeHandlers;
    readonly List<LNAttributeClass> mEdgeAttributeClasses;
    PropertyHandler<TEdge> mEdgeLabelHandler;
    PropertyHandler<TEdge> mEdgeSelectionHandler;
    PropertyHandler<TEdge> mEdgeDateTimeHandler;
  }
}
