// Stand-in for the chart program's type library (Interop.i2NotebookData), made for the tests and
// the example: a plain chart held in memory, with only the members the library uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using i2.Notebook.Internal;
using i2.Notebook.Internal.Models;

namespace Interop.i2NotebookData
{
	public enum AttributeType { Text, chString = Text, Number, Time, chDateTime = Time, chBoolean }

	public enum ArrowStyle
	{
		None, ArrowStyleNone = None,
		End, ArrowStyleEnd2 = End, Arrow1FromEnd1ToEnd2 = End,
		Start, ArrowStyleEnd1 = Start, Arrow2FromEnd2ToEnd1 = Start,
		Arrow3BothWays
	}

	public enum SubItem { LinkLabelText, SubItemLabel = LinkLabelText }

	[Flags]
	public enum ItemType
	{
		ItemEnd = 3, ItemAtCentre = 4, ItemAtLeft = 8, ItemEas = 16, ItemIcon = 32, ItemText = 64,
		ItemBelow = 128, ItemAtRight = 256, ItemAbove = 4096
	}

	public enum ChartItemSelectionMask { cmNone, cmShownOnChart, cmHasNameWhenShownOnChart, CHART_SELECT_ALL }

	public interface Ii2Options
	{
		void OnOptionsChanged();
	}

	public class LNChart : Ii2ChartModelProvider, Ii2Options
	{
		private readonly List<LNEnd> mEnds = new List<LNEnd>();
		private readonly List<LNLink> mLinks = new List<LNLink>();
		private readonly List<LNConnection> mConnections = new List<LNConnection>();
		private readonly Dictionary<int, LNChartItem> mItems = new Dictionary<int, LNChartItem>();
		private int mLastId;
		private int mSuspendDepth;

		public LNChart()
		{
			CurrentIconStyle = new LNIconStyle();
			CurrentLinkStyle = new LNLinkStyle();
			Ends = new LNChartItems<LNEnd>(mEnds);
			Entities = new LNChartItems<LNEntity>(mEnds.OfType<LNEntity>());
			Links = new LNChartItems<LNLink>(mLinks);
			EntityTypes = new LNEntityTypes();
			LinkTypes = new LNLinkTypes();
			AttributeClasses = new LNAttributeClasses();
			Viewports = new LNViewports();
			Model = new LiveChartModel(this);
		}

		public LNIconStyle CurrentIconStyle { get; }
		public LNLinkStyle CurrentLinkStyle { get; }
		public bool ShowAllFlag { get; set; }
		public LNChartItems<LNEnd> Ends { get; }
		public LNChartItems<LNEntity> Entities { get; }
		public LNChartItems<LNLink> Links { get; }
		public IEnumerable<LNConnection> Connections => mConnections.AsReadOnly();
		public LNEntityTypes EntityTypes { get; }
		public LNLinkTypes LinkTypes { get; }
		public LNAttributeClasses AttributeClasses { get; }
		public LNViewports Viewports { get; }

		public bool RedrawSuspended => mSuspendDepth > 0;
		public int RedrawCount { get; private set; }
		public int OptionsChangedCount { get; private set; }

		internal IChartModel Model { get; }
		internal IEnumerable<LNEnd> AllEnds => mEnds;
		internal IEnumerable<LNLink> AllLinks => mLinks;
		internal IEnumerable<LNChartItem> AllItems => mEnds.Cast<LNChartItem>().Concat(mLinks);

		public LNEntity CreateIcon(LNIconStyle style, int x, int y, string label, string identity)
		{
			var entity = new LNEntity(this, ++mLastId, style.Copy(), x, y, label, identity);
			mEnds.Add(entity);
			mItems.Add(entity.Id, entity);
			return entity;
		}

		public LNLink CreateLink(LNLinkStyle style, LNEnd end1, LNEnd end2, string label)
		{
			var connection = mConnections.Find(c => (c.End1 == end1 && c.End2 == end2) || (c.End1 == end2 && c.End2 == end1));
			if (connection == null)
			{
				connection = new LNConnection(end1, end2);
				mConnections.Add(connection);
			}
			var link = new LNLink(this, ++mLastId, style.Copy(), end1, end2, connection, label);
			connection.AddLink(link);
			mLinks.Add(link);
			mItems.Add(link.Id, link);
			return link;
		}

		public LNChartItem FindChartItemById(int id)
		{
			LNChartItem item;
			mItems.TryGetValue(id, out item);
			return item;
		}

		/// <summary>
		/// This stub drops iconFile and the three options and keeps only name and type, whereas the
		/// chart program applies them to the new class.
		/// </summary>
		public LNAttributeClass CreateAttributeClass(string name, AttributeType type, string iconFile, bool option1, bool option2, bool option3)
		{
			return AttributeClasses.Append(new LNAttributeClass(this, name, type));
		}

		/// <summary>
		/// Suspend and resume only move a depth counter here; unlike in the chart program, no
		/// drawing is deferred.
		/// </summary>
		public void SuspendRedraw()
		{
			mSuspendDepth++;
		}

		public void ResumeRedraw()
		{
			mSuspendDepth--;
		}

		/// <summary>
		/// Only counts calls in this stub, where the chart program redraws the chart.
		/// </summary>
		public void ForceRedraw()
		{
			RedrawCount++;
		}

		public void OnOptionsChanged()
		{
			OptionsChangedCount++;
		}

		public void GetChartModel(IntPtr handler)
		{
			Marshal.GetDelegateForFunctionPointer<GetChartModelHandler>(handler)(Model);
		}
	}

	/// <summary>
	/// What ends and links share: id, chart, style, label, flags and attribute values.
	/// </summary>
	public abstract class LNChartItem
	{
		private readonly Dictionary<LNAttributeClass, object> mAttributes = new Dictionary<LNAttributeClass, object>();
		private string mLabel;

		internal LNChartItem(LNChart chart, int id, LNCIStyle style, string label)
		{
			Chart = chart;
			Id = id;
			Style = style;
			mLabel = label;
			Shown = true;
			AttributePresent = new LNAttributePresence(this);
		}

		public LNChart Chart { get; }
		public int Id { get; }
		public LNCIStyle Style { get; set; }
		public bool Shown { get; set; }
		public bool Selected { get; set; }
		public DateTime DateTime { get; set; }
		public LNAttributePresence AttributePresent { get; }

		public virtual string Label
		{
			get { return mLabel; }
			set { mLabel = value; }
		}

		internal bool IsShownOnChart => Chart.ShowAllFlag || Shown;
		internal virtual bool ShowsLabel => true;
		internal IEnumerable<KeyValuePair<LNAttributeClass, object>> Attributes => mAttributes;

		public bool get_AttributePresent(LNAttributeClass cls)
		{
			return mAttributes.ContainsKey(cls);
		}

		public object get_AttributeValue(LNAttributeClass cls)
		{
			object value;
			mAttributes.TryGetValue(cls, out value);
			return value;
		}

		public void set_AttributeValue(LNAttributeClass cls, object value)
		{
			mAttributes[cls] = value;
		}

		public void RemoveAttribute(LNAttributeClass cls)
		{
			mAttributes.Remove(cls);
		}

		internal bool IsSelectedBy(ChartItemSelectionMask mask)
		{
			switch (mask)
			{
				case ChartItemSelectionMask.cmShownOnChart:
					return IsShownOnChart;
				case ChartItemSelectionMask.cmHasNameWhenShownOnChart:
					return IsShownOnChart && !string.IsNullOrEmpty(Label) && ShowsLabel;
				default:
					return true;
			}
		}
	}

	/// <summary>
	/// The indexed form item.AttributePresent[cls].
	/// </summary>
	public sealed class LNAttributePresence
	{
		private readonly LNChartItem mItem;

		internal LNAttributePresence(LNChartItem item)
		{
			mItem = item;
		}

		public bool this[LNAttributeClass cls] => mItem.get_AttributePresent(cls);
	}

	/// <summary>
	/// An end is drawn as a 32x32 icon centred on X, Y with a 16-high label band below it.
	/// </summary>
	public class LNEnd : LNChartItem
	{
		private const int cIconSize = 32;
		private const int cLabelHeight = 16;

		internal LNEnd(LNChart chart, int id, LNCIStyle style, int x, int y, string label)
			: base(chart, id, style, label)
		{
			X = x;
			Y = y;
			ItemType = ItemType.ItemIcon | ItemType.ItemEnd;
			Model = new EndModel(this);
		}

		public int X { get; private set; }
		public int Y { get; private set; }
		public ItemType ItemType { get; set; }

		internal EndModel Model { get; }
		internal LNEntityType EntityType => (Style as LNIconStyle)?.Type;

		public void Move(int x, int y)
		{
			X = x;
			Y = y;
		}

		public void GetExtent(ref int left, ref int top, ref int width, ref int height)
		{
			left = X - cIconSize / 2;
			top = Y - cIconSize / 2;
			width = cIconSize;
			height = cIconSize + cLabelHeight;
		}
	}

	public class LNEntity : LNEnd
	{
		internal LNEntity(LNChart chart, int id, LNCIStyle style, int x, int y, string label, string identity)
			: base(chart, id, style, x, y, label)
		{
			Identity = identity;
			LabelIsIdentity = true;
		}

		public string Identity { get; set; }
		public bool LabelIsIdentity { get; set; }

		public override string Label
		{
			get { return LabelIsIdentity ? Identity : base.Label; }
			set { base.Label = value; }
		}
	}

	public class LNLink : LNChartItem
	{
		internal LNLink(LNChart chart, int id, LNCIStyle style, LNEnd end1, LNEnd end2, LNConnection connection, string label)
			: base(chart, id, style, label)
		{
			End1 = end1;
			End2 = end2;
			Connection = connection;
			Model = new LinkModel(this);
		}

		public LNEnd End1 { get; }
		public LNEnd End2 { get; }
		public LNConnection Connection { get; }
		public bool Visible => IsShownOnChart;
		public int LabelSegment { get; set; }
		public int LabelPos { get; set; }
		public int Offset { get; set; }
		public int CornerCount => Connection.CornerCount;

		internal LinkModel Model { get; }
		internal override bool ShowsLabel => ((LNLinkStyle)Style).get_SubItemVisible(SubItem.LinkLabelText);

		/// <summary>
		/// Corners in this link's End1-to-End2 order: reversed when the link runs against its
		/// connection.
		/// </summary>
		public LNCorner get_Corner(int index)
		{
			var runsWithConnection = End1 == Connection.End1;
			return Connection.get_Corner(runsWithConnection ? index : Connection.CornerCount - 1 - index);
		}
	}

	/// <summary>
	/// All links between the same two ends; its ends are those of its first link and its corners
	/// run from End1 to End2.
	/// </summary>
	public class LNConnection
	{
		private readonly List<LNLink> mLinks = new List<LNLink>();
		private readonly List<LNCorner> mCorners = new List<LNCorner>();

		internal LNConnection(LNEnd end1, LNEnd end2)
		{
			End1 = end1;
			End2 = end2;
			Style = new LNConnectionStyle();
		}

		public LNEnd End1 { get; }
		public LNEnd End2 { get; }
		public LNConnectionStyle Style { get; }
		public IEnumerable<LNLink> Links => mLinks.AsReadOnly();
		public int CornerCount => mCorners.Count;

		public LNCorner get_Corner(int index)
		{
			return mCorners[index];
		}

		/// <summary>
		/// Inserts a corner at index, placed at the midpoint of its neighbours on the path.
		/// </summary>
		public void AddCorner(int index)
		{
			int x1 = index == 0 ? End1.X : mCorners[index - 1].X;
			int y1 = index == 0 ? End1.Y : mCorners[index - 1].Y;
			int x2 = index == mCorners.Count ? End2.X : mCorners[index].X;
			int y2 = index == mCorners.Count ? End2.Y : mCorners[index].Y;
			mCorners.Insert(index, new LNCorner((x1 + x2) / 2, (y1 + y2) / 2));
		}

		public void DeleteCorner(int index)
		{
			mCorners.RemoveAt(index);
		}

		internal void AddLink(LNLink link)
		{
			mLinks.Add(link);
		}
	}

	public class LNCorner
	{
		internal LNCorner(int x, int y)
		{
			X = x;
			Y = y;
		}

		public int X { get; set; }
		public int Y { get; set; }

		public void Move(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public abstract class LNCIStyle
	{
		internal abstract LNCIStyle Copy();
	}

	public class LNIconStyle : LNCIStyle
	{
		public LNEntityType Type { get; set; }

		internal override LNCIStyle Copy()
		{
			return new LNIconStyle { Type = Type };
		}
	}

	public class LNLinkStyle : LNCIStyle
	{
		private readonly HashSet<SubItem> mHiddenSubItems = new HashSet<SubItem>();

		public ArrowStyle ArrowStyle { get; set; }

		public bool get_SubItemVisible(SubItem subItem)
		{
			return !mHiddenSubItems.Contains(subItem);
		}

		public void set_SubItemVisible(SubItem subItem, bool visible)
		{
			if (visible)
			{
				mHiddenSubItems.Remove(subItem);
			}
			else
			{
				mHiddenSubItems.Add(subItem);
			}
		}

		internal override LNCIStyle Copy()
		{
			var copy = new LNLinkStyle { ArrowStyle = ArrowStyle };
			copy.mHiddenSubItems.UnionWith(mHiddenSubItems);
			return copy;
		}
	}

	public class LNConnectionStyle
	{
		public int FanOut { get; set; } = 20;
	}

	public class LNEntityType
	{
		internal LNEntityType(string name)
		{
			Name = name;
			Model = new EntityTypeModel(this);
		}

		public string Name { get; }

		internal EntityTypeModel Model { get; }
	}

	public class LNLinkType
	{
		internal LNLinkType(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class LNAttributeClass
	{
		private readonly LNChart mChart;

		internal LNAttributeClass(LNChart chart, string name, AttributeType type)
		{
			mChart = chart;
			Name = name;
			Type = type;
			Model = new AttributeClassModel(this);
		}

		public string Name { get; }
		public AttributeType Type { get; }
		public int InstanceCount => mChart.AllItems.Count(item => item.get_AttributePresent(this));

		internal AttributeClassModel Model { get; }
	}

	/// <summary>
	/// Ends, entities or links of a chart, selected by mask in creation order.
	/// </summary>
	public sealed class LNChartItems<T> where T : LNChartItem
	{
		private readonly IEnumerable<T> mItems;

		internal LNChartItems(IEnumerable<T> items)
		{
			mItems = items;
		}

		public IEnumerable<T> this[ChartItemSelectionMask mask] => mItems.Where(item => item.IsSelectedBy(mask)).ToList();

		public IEnumerable<T> this[ChartItemSelectionMask mask, int unused] => this[mask];
	}

	public abstract class LNList<T> : IEnumerable<T>
	{
		private readonly List<T> mItems = new List<T>();

		internal T Append(T item)
		{
			mItems.Add(item);
			return item;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public sealed class LNEntityTypes : LNList<LNEntityType>
	{
		internal LNEntityTypes()
		{
		}

		/// <summary>
		/// iconFile and color are dropped here; the type keeps only its name, unlike in the chart
		/// program.
		/// </summary>
		public LNEntityType Add(string name, string iconFile, int color)
		{
			return Append(new LNEntityType(name));
		}
	}

	public sealed class LNLinkTypes : LNList<LNLinkType>
	{
		internal LNLinkTypes()
		{
		}

		/// <summary>
		/// color is dropped here; the type keeps only its name, unlike in the chart program.
		/// </summary>
		public LNLinkType Add(string name, int color)
		{
			return Append(new LNLinkType(name));
		}
	}

	public sealed class LNAttributeClasses : LNList<LNAttributeClass>
	{
		internal LNAttributeClasses()
		{
		}

		public LNAttributeClass Find(string name)
		{
			return this.FirstOrDefault(cls => cls.Name == name);
		}
	}

	public sealed class LNViewports
	{
		internal LNViewports()
		{
			CurrentView = new LNGraphicViewport();
		}

		public LNGraphicViewport CurrentView { get; }
	}

	/// <summary>
	/// A view onto the chart through an 800x600 pixel window.
	/// </summary>
	public class LNGraphicViewport
	{
		private const double cWindowWidth = 800;
		private const double cWindowHeight = 600;

		internal LNGraphicViewport()
		{
			Scaling = 1;
		}

		public double ViewX { get; private set; }
		public double ViewY { get; private set; }
		public double ViewWidth => cWindowWidth / Scaling;
		public double ViewHeight => cWindowHeight / Scaling;
		public float Scaling { get; set; }

		public void ScrollTo(int x, int y)
		{
			ViewX = x;
			ViewY = y;
		}

		public void SmoothZoomAndPanTo(int x, int y, float scaling)
		{
			ScrollTo(x, y);
			Scaling = scaling;
		}
	}
}
