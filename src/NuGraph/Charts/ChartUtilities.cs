using System;
using System.Collections.Generic;

using Microsoft.Win32;

using Interop.i2NotebookData;

using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Collections;

namespace i2.Notebook.NuGraph.Charts
{
  /// <summary>
  /// Static helpers over the COM chart objects. None of them check their arguments, so a null
  /// chart, link or end surfaces as a NullReferenceException from the first member access.
  /// </summary>
  public static class ChartUtilities
  {
    public static bool IsEmptyChart(LNChart chart)
    {
      // With ShowAllFlag set every end counts, hidden ones included, so a chart holding only
      // hidden ends is not empty in that mode.
      var endsMask =
        chart.ShowAllFlag ? ChartItemSelectionMask.cmNone
                          : ChartItemSelectionMask.cmShownOnChart;

      // The loop exits on the first end, so the answer never depends on how many ends the
      // collection holds.
      foreach (LNEnd end in chart.Ends[endsMask])
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns entity type with name.  If not found, returns null.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNEntityType GetEntityType(string typeName, LNChart chart)
    {
      // Names are compared with ordinal, case-sensitive string equality, and the first match wins
      // if two types share a name.
      foreach (LNEntityType entityType in chart.EntityTypes)
      {
        if (entityType.Name == typeName)
        {
          return entityType;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the N7 entity type with the specified name.
    /// If it does not exist, it is created.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="iconFile"></param>
    /// <param name="color"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNEntityType GetEntityType(string typeName, string iconFile, int color, LNChart chart)
    {
      // The lookup runs before Add so that repeated calls with the same name return one type
      // instead of adding duplicates. Icon and colour are used only when the type is created,
      // never to update an existing one.
      LNEntityType entityType = GetEntityType(typeName, chart);
      if (entityType == null)
      {
        entityType = chart.EntityTypes.Add(typeName, iconFile, color);
      }
      return entityType;
    }

    /// <summary>
    /// Gets the Netmap link type with the specified name.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNLinkType GetLinkType(string typeName, LNChart chart)
    {
      foreach (LNLinkType linkType in chart.LinkTypes)
      {
        if (linkType.Name == typeName)
        {
          return linkType;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the Netmap link type with the specified name.
    /// If it does not exist, it is created.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="color"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNLinkType GetLinkType(string typeName, int color, LNChart chart)
    {
      // The lookup runs before Add so the same name does not create a second link type. The colour
      // applies only to a newly created type.
      LNLinkType linkType = GetLinkType(typeName, chart);
      if (linkType == null)
      {
        linkType = chart.LinkTypes.Add(typeName, color);
      }
      return linkType;
    }


    /// <summary>
    /// Returns attribute class with specified name.  If not found, returns null.
    /// </summary>
    /// <param name="className"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNAttributeClass GetAttributeClass(string className, LNChart chart)
    {
      foreach (LNAttributeClass attClass in chart.AttributeClasses)
      {
        if (attClass.Name == className)
        {
          return attClass;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the Netmap attribute class with the specified name.
    /// If it does not exist, it is created.
    /// </summary>
    /// <param name="className"></param>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static LNAttributeClass GetAttributeClass(string className, AttributeType attType,
                                                     string iconFile, LNChart chart)
    {
      LNAttributeClass attClass = GetAttributeClass(className, chart);
      if (attClass == null)
      {
        // The arguments only take effect when the class is created. An existing class with the
        // same name is returned unchanged, even if its AttributeType differs from attType.
        attClass = chart.CreateAttributeClass(className, attType, iconFile, true, true, true);
      }
      return attClass;
    }

    /// <summary>
    /// Deletes all attribute instances of the specified class in the chart.
    /// </summary>
    /// <param name="attClass"></param>
    /// <param name="chart"></param>
    public static void DeleteAttributeInstances(LNAttributeClass attClass, LNChart chart)
    {
      // Classes with no instances skip both the scan and the redraw suspension.
      if (attClass.InstanceCount > 0)
      {
        // Every entity and link is visited, hidden ones included. Redraw stays suspended until the
        // end, so an exception thrown inside the loops leaves it suspended.
        chart.SuspendRedraw();

        foreach (LNEntity entity in chart.Entities[ChartItemSelectionMask.cmNone])
        {
          if (entity.AttributePresent[attClass])
          {
            entity.RemoveAttribute(attClass);
          }
        }

        foreach (LNLink link in chart.Links[ChartItemSelectionMask.cmNone])
        {
          if (link.AttributePresent[attClass])
          {
            link.RemoveAttribute(attClass);
          }
        }

        chart.ResumeRedraw();
      }
    }

    /// <summary>
    /// Returns true if curved lines are enabled for all charts, and false otherwise.
    /// This setting is stored in a registry entry named "Curved Lines" in
    /// the current user's section: Software\i2\Analyst's Notebook 7
    /// It's a global setting, in that it applies to all charts.
    /// </summary>
    /// <param name="chart"></param>
    /// <returns></returns>
    public static bool ToggleCurvedLines(LNChart chart)
    {
      // The registry value is written before the chart is refreshed, so the refresh redraws with
      // the new setting.
      var curvedLines = ToggleCurvedLines();
      JiggleChart(chart);
      return curvedLines;
    }

    /// <summary>
    /// Toggles curved lines mode for all charts and returns the new curved lines mode.
    /// This setting is stored in a registry entry named "Curved Lines" in
    /// the current user's section: Software\i2\Analyst's Notebook 7
    /// </summary>
    /// <returns></returns>
    public static bool ToggleCurvedLines()
    {
      var oldCurvedLines = GetCurvedLines();
      var curvedLines = !oldCurvedLines;
      SetCurvedLines(curvedLines);
      return curvedLines;
    }

    /// <summary>
    /// Return true if curved lines mode is enabled for all charts, false otherwise.
    /// </summary>
    /// <returns></returns>
    public static bool GetCurvedLines()
    {
      // Curved Lines registry: DWORD 0 = off/straight, 1 = on/curved
      const string cKeyName = @"Software\i2\Analyst's Notebook 7";
      // CreateSubKey opens the key, or makes it where it is missing. The cast assumes a DWORD; a
      // value stored as a string fails the cast.
      using (var key = Registry.CurrentUser.CreateSubKey(cKeyName))
      {
        var curvedLines = (int)key.GetValue("Curved Lines", 0);
        // Any positive value reads as curved, not only 1.
        return curvedLines > 0;
      }
    }

    /// <summary>
    /// Sets curved lines mode for the specified chart and refreshes the chart.
    /// </summary>
    /// <remarks>AN7 gets chart curving info from its global registry setting</remarks>
    /// <param name="curvedLines"></param>
    public static void SetCurvedLines(bool curvedLines, LNChart chart)
    {
      SetCurvedLines(curvedLines); // AN7 gets info from its global registry setting
      JiggleChart(chart);
    }

    /// <summary>
    /// Sets curved lines mode for all charts.
    /// </summary>
    /// <remarks>AN7 gets chart curving info from its global registry setting</remarks>
    /// <param name="curvedLines"></param>
    public static void SetCurvedLines(bool curvedLines)
    {
      int keyValue = (curvedLines) ? 1 : 0;
      const string cKeyName = @"Software\i2\Analyst's Notebook 7";
      // The key is opened writable, or made where it is missing, and closed after the write.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(cKeyName))
      {
        key.SetValue("Curved Lines", keyValue);
        key.Flush();
      }
    }

    /// <summary>
    /// Gets curved line spline type.
    /// </summary>
    /// <returns></returns>
    public static CurvedLineSpline GetCurvedLineSpline()
    {
      const string cKeyName = @"Software\i2\Analyst's Notebook 7";
      int curvedLineSpline;
      using (var key = Registry.CurrentUser.CreateSubKey(cKeyName))
      {
        // Any nonzero stored value maps to Natural, so values other than 0 and 1 still read as
        // Natural.
        curvedLineSpline = (int)key.GetValue("Curved Line Spline", 0);
      }
      // 0 = Catmull_Rom, 1 = Natural;
      var result = CurvedLineSpline.Catmull_Rom;
      if (curvedLineSpline != 0)
      {
        result = CurvedLineSpline.Natural;
      }
      return result;
    }

    /// <summary>
    /// Sets curved line spline type
    /// </summary>
    /// <param name="curvedLineSpline"></param>
    /// <param name="chart"></param>
    public static void SetCurvedLineSpline(CurvedLineSpline curvedLineSpline,
                                           LNChart chart)
    {
      SetCurvedLineSpline(curvedLineSpline);
      JiggleChart(chart);
    }

    /// <summary>
    /// Sets the curved line spline.
    /// </summary>
    /// <param name="curvedLineSpline">The curved line spline.</param>
    public static void SetCurvedLineSpline(CurvedLineSpline curvedLineSpline)
    {
      int keyValue = 0;
      if (curvedLineSpline == CurvedLineSpline.Natural)
      {
        keyValue = 1;
      }
      const string cKeyName = @"Software\i2\Analyst's Notebook 7";
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(cKeyName))
      {
        key.SetValue("Curved Line Spline", keyValue);
        key.Flush();
      }
    }

    /// <summary>
    /// Refreshes the chart by changing some unimportant geometry.
    /// </summary>
    private static void JiggleChart(LNChart chart)
    {
      // The cast with "as" yields null if the chart does not implement Ii2Options, and the call on
      // the next line then throws.
      var options = chart as Ii2Options;
      options.OnOptionsChanged();

      // Refresh the chart by messing around with link corner positions.
      chart.SuspendRedraw();

      // Links drawn straight have no corners, so only connections with corners get touched.
      foreach (LNConnection connection in chart.Connections)
      {
        for (int i = 0; i < connection.CornerCount; ++i)
        {
          LNCorner corner = connection.get_Corner(i);
          // Assigning the unchanged Y is there for the property setter's side effect. Removing it
          // leaves curved-line changes undrawn until something else moves.
          corner.Y = corner.Y; // no-op, but forces notification to chart
        }
      }

      chart.ResumeRedraw();
    }

    /// <summary>
    /// Places the name label of each named link at the mid point along its line.
    ///
    /// Label positions are specified in terms of link segments.  If a link has one
    /// segment, that is a segment that runs between its two attached icons.  If a
    /// link has N corners, it will have N+1 segments.  A label's position is
    /// specified as a floating-point number combining an integer value giving the
    /// number of the segment within which the label lies (says Analyst's Notebook),
    /// plus a fractional value giving how far along (0.0 = start, 1.0 = end) that
    /// segment that the label lies (says Microsoft Visio).
    ///
    /// I actually measure label position in terms of link segments and percentages
    /// along them.
    /// </summary>
    /// <remarks>AN7 already has this ability but it's buried deeply in its UI, hence
    /// this internal utility method</remarks>
    /// <param name="chart"></param>
    public static void ArrangeLinkLabels(LNChart chart)
    {
      // Only links whose name is shown on the chart are visited. Redraw is suspended so all the
      // label moves appear as a single repaint.
      chart.SuspendRedraw();

      foreach (LNLink objLNLink in chart.Links[ChartItemSelectionMask.cmHasNameWhenShownOnChart])
      {
        PlaceLinkLabelAtLinkMidPoint(objLNLink);
      }

      chart.ResumeRedraw();
    }

    /// <summary>
    /// Not called in this library. Segment i runs from the previous point to corner i, and
    /// segment CornerCount ends at End2.
    /// </summary>
    private static void PlaceLinkLabelOnLongestSegment(LNLink objLNLink)
    {
      int i;
      int labelSegment = 0;
      double segmentLength;
      double maxSegmentLength = 0.0;
      double prevX, prevY;
      double currX, currY;
      double deltaX, deltaY;

      prevX = objLNLink.End1.X;
      prevY = objLNLink.End1.Y;

      // Find longest line segment to set the label on.
      for (i = 0; i <= objLNLink.CornerCount - 1; i++)
      {
        LNCorner objLNCorner = objLNLink.get_Corner(i);
        currX = objLNCorner.X;
        currY = objLNCorner.Y;

        deltaX = currX - prevX;
        deltaY = currY - prevY;
        segmentLength = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
        // Because the test is >=, ties go to the later segment, and a zero-length link ends up on
        // the last segment.
        if (segmentLength >= maxSegmentLength)
        {
          labelSegment = i;
          maxSegmentLength = segmentLength;
        }

        prevX = currX;
        prevY = currY;
      }

      currX = objLNLink.End2.X;
      currY = objLNLink.End2.Y;
      deltaX = currX - prevX;
      deltaY = currY - prevY;
      segmentLength = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
      if (segmentLength >= maxSegmentLength)
      {
        labelSegment = objLNLink.CornerCount;
        maxSegmentLength = segmentLength;
      }

      objLNLink.LabelSegment = labelSegment;
      // 50 places the label halfway along the chosen segment.
      objLNLink.LabelPos = 50;
    }

    /// <summary>
    ///  Sets the midpoint of the link as the label position of the link.  If a
    ///  link has curves, then the midpoint is measured along the link line.
    /// </summary>
    /// <param name="objLNLink"></param>
    private static void PlaceLinkLabelAtLinkMidPoint(LNLink objLNLink)
    {
      int i;
      int labelSegment = -1;
      int labelPos = 0;
      double segmentLength = 0.0;
      double prevX, prevY;
      double currX, currY;
      double runningLinkLength = 0.0;

      prevX = objLNLink.End1.X;
      prevY = objLNLink.End1.Y;

      // First pass: total length of the polyline End1 -> corners -> End2. For example, End1 (0,0),
      // corner (30,40) and End2 (30,100) give 50 + 60 = 110.
      for (i = 0; i <= objLNLink.CornerCount - 1; i++)
      {
        LNCorner objLNCorner = objLNLink.get_Corner(i);
        currX = objLNCorner.X;
        currY = objLNCorner.Y;

        runningLinkLength += Math.Sqrt(Math.Pow(currX - prevX, 2) + Math.Pow(currY - prevY, 2));
        prevX = currX;
        prevY = currY;
      }

      currX = objLNLink.End2.X;
      currY = objLNLink.End2.Y;
      runningLinkLength += Math.Sqrt(Math.Pow(currX - prevX, 2) + Math.Pow(currY - prevY, 2));

      const double cMidPointDivisor = 2.0;
      double midPointLength = runningLinkLength / cMidPointDivisor;
      labelSegment = -1;
      segmentLength = 0.0;
      double runningSegmentLength = 0;

      prevX = objLNLink.End1.X;
      prevY = objLNLink.End1.Y;

      // Second pass: find the first segment whose cumulative length reaches the midpoint. In the
      // example the midpoint is 55, segment 0 reaches only 50, and the label lands on segment 1.
      for (i = 0; i <= objLNLink.CornerCount - 1; i++)
      {
        LNCorner objLNCorner = objLNLink.get_Corner(i);
        currX = objLNCorner.X;
        currY = objLNCorner.Y;

        segmentLength = Math.Sqrt(Math.Pow(currX - prevX, 2) + Math.Pow(currY - prevY, 2));
        runningSegmentLength += segmentLength;
        prevX = currX;
        prevY = currY;

        if (runningSegmentLength >= midPointLength)
        {
          labelSegment = i;
          // The current segment is subtracted back out, so the running length now holds the
          // distance from End1 to the start of the chosen segment.
          runningSegmentLength -= segmentLength;
          break;
        }
      }

      // If not set yet, midpoint was after the last corner
      // (if there were corners at all), so use the segment between it and End 2.

      if (labelSegment == -1)
      {
        // With no corners this is segment 0, the straight line from End1 to End2. prevX/prevY
        // still hold the last corner, or End1 when there are none.
        labelSegment = objLNLink.CornerCount;
        currX = objLNLink.End2.X;
        currY = objLNLink.End2.Y;

        segmentLength = Math.Sqrt(Math.Pow(currX - prevX, 2) + Math.Pow(currY - prevY, 2));
      }

      if (segmentLength == 0)
      {
        // All corners in same position, midpoint
        labelPos = 50;
      }
      else
      {
        // Percentage along the chosen segment, truncated toward zero. In the example (55 - 50) /
        // 60 gives 8.
        labelPos = (int)(100.0 * (midPointLength - runningSegmentLength) / segmentLength);
      }

      // Set the new position

      objLNLink.LabelSegment = labelSegment;
      objLNLink.LabelPos = labelPos;
    }

    public static Rect GetGraphicViewport(LNChart chart)
    {
      // The cast with "as" yields null if the current view is not graphic, and the property reads
      // that follow then throw.
      var viewport = chart.Viewports.CurrentView as LNGraphicViewport;
      return new Rect
      {
        X = viewport.ViewX,
        Y = viewport.ViewY,
        Width = viewport.ViewWidth,
        Height = viewport.ViewHeight,
      };
    }

    public static void FitBoxInView(LNChart chart, Rect box, bool smoothFit)
    {
      var viewport = chart.Viewports.CurrentView as LNGraphicViewport;
      var scaling = viewport.Scaling;
      var viewWidth = viewport.ViewWidth;
      var viewHeight = viewport.ViewHeight;

      // Compare the aspect ratios (height/width) to decide which dimension limits the fit. A box
      // with zero width or height yields Infinity or NaN here.
      var viewAspect = viewHeight / viewWidth;
      var boxAspect = box.Height / box.Width;
      var scaleFactor = 1.0;
      if (boxAspect > viewAspect)
      {
        scaleFactor = viewHeight / box.Height;
      }
      else
      {
        scaleFactor = viewWidth / box.Width;
      }
      // Zoom in no further than the maximum allowable zoom.
      var newScaling = scaleFactor * scaling;
      // Zoom is capped at a scaling of 2.0. scaleFactor is recomputed so that the centring below
      // uses the capped zoom.
      if (newScaling > 2.0)
      {
        newScaling = 2.0;
        scaleFactor = newScaling / scaling;
      }
      // Centre the box: the view spans viewWidth/scaleFactor in box units, and half the surplus
      // goes on each side. For example, a view 800 wide, a scale factor of 2 and a box 200 wide at
      // Left 100 give 100 - (400 - 200)/2 = 0.
      int scrollX = (int)(box.Left - (viewWidth / scaleFactor - box.Width) / 2);
      int scrollY = (int)(box.Top - (viewHeight / scaleFactor - box.Height) / 2);
      if (smoothFit)
      {
        viewport.SmoothZoomAndPanTo(scrollX, scrollY, (float)newScaling);
      }
      else
      {
        viewport.ScrollTo(scrollX, scrollY);
        // The scroll is applied before the scaling, matching the order of the arguments in the
        // smooth path.
        viewport.Scaling = (float)newScaling;
      }
    }

    /// <summary>
    /// Return true if the specified chart end is shown on the chart, according to its
    /// ShowAllFlag and the end's Shown attribute.
    /// </summary>
    /// <param name="chartEnd"></param>
    /// <returns></returns>
    public static bool IsShownOnChart(LNEnd chartEnd)
    {
      return (chartEnd.Chart.ShowAllFlag || chartEnd.Shown);
    }

    public static List<LNEnd> GetChartEnds(LNChart chart, bool ordered)
    {
      var result = new List<LNEnd>();

      var chartItemMask =
        chart.ShowAllFlag ? ChartItemSelectionMask.cmNone
                          : ChartItemSelectionMask.cmShownOnChart;

      foreach (LNEnd chartEnd in chart.Ends[chartItemMask])
      {
        result.Add(chartEnd);
      }

      if (ordered)
      {
        result.Sort(CompareEndsById);
      }

      return result;
    }

    public static int CompareEndsById(LNEnd end1, LNEnd end2)
    {
      return end1.Id.CompareTo(end2.Id);
    }

    /// <summary>
    /// Return true if the specified chart link is shown on the chart, according to
    /// its ShowAllFlag and the link's Shown attribute.
    /// </summary>
    /// <param name="chartLink"></param>
    /// <returns></returns>
    public static bool IsShownOnChart(LNLink chartLink)
    {
      return (chartLink.Chart.ShowAllFlag || chartLink.Shown);
    }

    public static List<LNLink> GetChartLinks(LNChart chart, bool ordered)
    {
      // First collect shown links, then if sorting, sort them.

      var result = new List<LNLink>();

      // All links are fetched and then filtered by IsShownOnChart, rather than selected through a
      // mask.
      var chartLinks = chart.Links[ChartItemSelectionMask.cmNone];

      foreach (LNLink chartLink in chartLinks)
      {
        if (IsShownOnChart(chartLink))
        {
          result.Add(chartLink);
        }
      }

      if (ordered)
      {
        result.Sort(CompareLinksByEndId);
      }

      return result;
    }

    public static int CompareLinksByEndId(LNLink link1, LNLink link2)
    {
      // Links are ordered by End1 ID and then by End2 ID, so links between the same pair of ends
      // compare equal and List.Sort may reorder them.
      var result = link1.End1.Id.CompareTo(link2.End1.Id);
      if (result == 0)
      {
        result = link1.End2.Id.CompareTo(link2.End2.Id);
      }
      return result;
    }

    /// <summary>
    /// Return true if the specified chart connection has any links underneath which are
    /// selected.
    /// </summary>
    /// <param name="chartConnection"></param>
    /// <returns></returns>
    public static bool IsSelected(LNConnection chartConnection)
    {
      foreach (LNLink chartLink in chartConnection.Links)
      {
        // A link that is hidden does not count even when it is selected.
        if (chartLink.Shown && chartLink.Selected)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Return true if the specified connection should be considered as shown or
    /// visible on its chart given its full "all links" connection or
    /// its partial connection based on the Shown properties of its links.
    /// </summary>
    /// <param name="chartConnection"></param>
    /// <returns></returns>
    public static bool IsShownOnChart(LNConnection chartConnection)
    {
      var result = true; // unless below
      // With ShowAllFlag set, every connection counts as shown. Otherwise both ends must be shown
      // and at least one link must be shown.
      if (!chartConnection.End1.Chart.ShowAllFlag)
      {
        result = false;
        if (chartConnection.End1.Shown &&
            chartConnection.End2.Shown)
        {
          foreach (LNLink chartLink in chartConnection.Links)
          {
            if (chartLink.Shown)
            {
              result = true;
              break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Get the chart connections as a list, optionally sorted, for the specified chart.
    /// This is considerably more complicated than using the Exploded property on links,
    /// as this class must piece together the remains of each connection.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="ordered"></param>
    /// <returns></returns>
    public static List<LNConnection> GetChartConnections(LNChart chart,
                                                         bool ordered)
    {
      // First collect shown connections, then if sorting, sort them.

      var result = new List<LNConnection>();

      foreach (LNConnection chartConnection in chart.Connections)
      {
        if (IsShownOnChart(chartConnection))
        {
          result.Add(chartConnection);
        }
      }

      if (ordered)
      {
        result.Sort(CompareConnectionsByEndId);
      }

      return result;
    }

    public static int CompareConnectionsByEndId(LNConnection connection1,
                                                LNConnection connection2)
    {
      var result = connection1.End1.Id.CompareTo(connection2.End1.Id);
      if (result == 0)
      {
        result = connection1.End2.Id.CompareTo(connection2.End2.Id);
      }
      return result;
    }

    public static void GetArrowCounts(LNConnection chartConnection,
                                      out int arrowCount1, out int arrowCount2)
    {
      arrowCount1 = 0;
      arrowCount2 = 0;

      var connectionEnd1 = chartConnection.End1;
      var connectionEnd2 = chartConnection.End2;

      foreach (LNLink chartLink in chartConnection.Links)
      {
        // The cast assumes every link style is an LNLinkStyle and throws InvalidCastException
        // otherwise.
        var linkStyle = (LNLinkStyle)chartLink.Style;

        switch (linkStyle.ArrowStyle)
        {
          case ArrowStyle.Arrow1FromEnd1ToEnd2:
            // A link may run in the opposite direction to its connection. Its ends are compared
            // with the connection's ends so each arrow is counted at the end it points to.
            if (chartLink.End2 == connectionEnd2)
            {
              arrowCount2++;
            }
            else
            {
              arrowCount1++;
            }
            break;

          case ArrowStyle.Arrow2FromEnd2ToEnd1:
            if (chartLink.End1 == connectionEnd1)
            {
              arrowCount1++;
            }
            else
            {
              arrowCount2++;
            }
            break;

          // Other arrow styles are not counted.
          case ArrowStyle.Arrow3BothWays:
            arrowCount1++;
            arrowCount2++;
            break;
        }
      }
    }

    public static PropertyMap<ChartVertex, double> LoadAttributes(
      LNChart chart, string attName, double defaultValue,
      IEnumerable<ChartVertex> vertices)
    {
      // If no class has this name, every item gets defaultValue.
      var attClass = GetAttributeClass(attName, chart);
      var result = new PropertyMap<ChartVertex, double>();

      foreach (var vertex in vertices)
      {
        double attValue = defaultValue;
        // GetLNEnd returns null when the item is not an end, and with a non-null class the next
        // check then throws.
        var end = ManagedChartUtilities.GetLNEnd(chart, vertex.ChartEndModel);
        if ((attClass != null) &&
            end.get_AttributePresent(attClass))
        {
          // The unboxing cast requires the attribute value to be a boxed double. Any other stored
          // type throws InvalidCastException.
          attValue = (double)end.get_AttributeValue(attClass);
        }
        result[vertex] = attValue;
      }

      return result;
    }

    public static PropertyMap<ChartEdge, double> LoadAttributes(
      LNChart chart, string attName, double defaultValue,
      IEnumerable<ChartEdge> edges)
    {
      var attClass = GetAttributeClass(attName, chart);
      var result = new PropertyMap<ChartEdge, double>();

      foreach (var edge in edges)
      {
        double attValue = defaultValue;
        // A null link throws in the check below when attClass is non-null.
        var link = ManagedChartUtilities.GetLNLink(chart, edge.ChartLinkModel);
        if ((attClass != null) &&
            link.get_AttributePresent(attClass))
        {
          attValue = (double)link.get_AttributeValue(attClass);
        }
        result[edge] = attValue;
      }

      return result;
    }
  }
}
