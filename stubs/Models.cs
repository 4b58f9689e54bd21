// Stand-in for the chart program's managed chart model (i2.Notebook.Internal*), made for the tests
// and the example: a live view of the in-memory chart in Interop.cs, one per chart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Interop.i2NotebookData;
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;

namespace i2.Notebook.Internal
{
	public interface Ii2ChartModelProvider
	{
		void GetChartModel(IntPtr handler);
	}

	public delegate void GetChartModelHandler(IChartModel chartModel);
}

namespace i2.Notebook.Internal.Models
{
	public enum Representation { Icon, Label, EllipseAvoid }

	public interface IChartModel
	{
		EndModelCollection Ends { get; }
		LinkModelCollection Links { get; }
		PaletteModel Palette { get; }
	}

	internal sealed class LiveChartModel : IChartModel
	{
		internal LiveChartModel(LNChart chart)
		{
			Ends = new EndModelCollection(chart);
			Links = new LinkModelCollection(chart);
			Palette = new PaletteModel(chart);
		}

		public EndModelCollection Ends { get; }
		public LinkModelCollection Links { get; }
		public PaletteModel Palette { get; }
	}

	public class PaletteModel
	{
		internal PaletteModel(LNChart chart)
		{
			AttributeClasses = new AttributeClassModelCollection(chart);
		}

		public AttributeClassModelCollection AttributeClasses { get; }
	}

	public class EndModel
	{
		private readonly LNEnd mEnd;

		internal EndModel(LNEnd end)
		{
			mEnd = end;
			AttributeInstances = new AttributeInstanceReferenceCollection(end);
		}

		public IntPtr ItemId => new IntPtr(mEnd.Id);
		public IChartModel ChartModel => mEnd.Chart.Model;
		public string Label => mEnd.Label;
		public bool IsSelected => mEnd.Selected;
		public bool IsVisible => mEnd.IsShownOnChart;
		public DateTime DateTime => mEnd.DateTime;
		public AttributeInstanceReferenceCollection AttributeInstances { get; }
		public IEnumerable<LinkModel> Links => mEnd.Chart.AllLinks.Where(link => link.End1 == mEnd || link.End2 == mEnd).Select(link => link.Model);
		public Representation Representation { get; set; }
		public bool IsOrdered { get; set; }
		public EntityTypeModel Type => mEnd.EntityType?.Model;
	}

	public class LinkModel
	{
		private readonly LNLink mLink;

		internal LinkModel(LNLink link)
		{
			mLink = link;
			AttributeInstances = new AttributeInstanceReferenceCollection(link);
		}

		public IntPtr ItemId => new IntPtr(mLink.Id);
		public IChartModel ChartModel => mLink.Chart.Model;
		public string Label => mLink.Label;
		public bool IsSelected => mLink.Selected;
		public bool IsVisible => mLink.IsShownOnChart;
		public DateTime DateTime => mLink.DateTime;
		public AttributeInstanceReferenceCollection AttributeInstances { get; }
		public EndModel EndA => mLink.End1.Model;
		public EndModel EndB => mLink.End2.Model;
		public ArrowStyle ArrowStyle => ((LNLinkStyle)mLink.Style).ArrowStyle;
	}

	public class EntityTypeModel
	{
		private readonly LNEntityType mType;

		internal EntityTypeModel(LNEntityType type)
		{
			mType = type;
		}

		public string Name => mType.Name;
	}

	public class AttributeClassModel
	{
		private readonly LNAttributeClass mClass;

		internal AttributeClassModel(LNAttributeClass cls)
		{
			mClass = cls;
		}

		public string Name => mClass.Name;

		public Type ValueType
		{
			get
			{
				switch (mClass.Type)
				{
					case AttributeType.Number:
						return typeof(double);
					case AttributeType.Time:
						return typeof(DateTime);
					case AttributeType.chBoolean:
						return typeof(bool);
					default:
						return typeof(string);
				}
			}
		}
	}

	public class AttributeInstanceModel
	{
		internal AttributeInstanceModel(AttributeClassModel attributeClass, object value)
		{
			AttributeClass = attributeClass;
			Value = value;
		}

		public AttributeClassModel AttributeClass { get; }
		public object Value { get; }
	}
}

namespace i2.Notebook.Internal.Collections
{
	public class EndModelCollection : IEnumerable<EndModel>
	{
		private readonly LNChart mChart;

		internal EndModelCollection(LNChart chart)
		{
			mChart = chart;
		}

		public EndModel this[IntPtr itemId] => (mChart.FindChartItemById(itemId.ToInt32()) as LNEnd)?.Model;

		public IEnumerator<EndModel> GetEnumerator()
		{
			return mChart.AllEnds.Select(end => end.Model).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class LinkModelCollection : IEnumerable<LinkModel>
	{
		private readonly LNChart mChart;

		internal LinkModelCollection(LNChart chart)
		{
			mChart = chart;
		}

		public LinkModel this[IntPtr itemId] => (mChart.FindChartItemById(itemId.ToInt32()) as LNLink)?.Model;

		public IEnumerator<LinkModel> GetEnumerator()
		{
			return mChart.AllLinks.Select(link => link.Model).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class AttributeClassModelCollection
	{
		private readonly LNChart mChart;

		internal AttributeClassModelCollection(LNChart chart)
		{
			mChart = chart;
		}

		public AttributeClassModel FindFirst(Predicate<AttributeClassModel> match)
		{
			return mChart.AttributeClasses.Select(cls => cls.Model).FirstOrDefault(model => match(model));
		}
	}

	/// <summary>
	/// The attribute values an end or link holds right now.
	/// </summary>
	public class AttributeInstanceReferenceCollection
	{
		private readonly LNChartItem mItem;

		internal AttributeInstanceReferenceCollection(LNChartItem item)
		{
			mItem = item;
		}

		public AttributeInstanceModel FindFirst(Predicate<AttributeInstanceModel> match)
		{
			return mItem.Attributes
				.Select(pair => new AttributeInstanceModel(pair.Key.Model, pair.Value))
				.FirstOrDefault(instance => match(instance));
		}
	}
}
