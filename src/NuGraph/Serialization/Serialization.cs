using System;
using System.Collections.Generic;
using System.Globalization;

namespace i2.Notebook.NuGraph.Serialization
{
	public delegate string VertexIdentity<TVertex>(TVertex v);

	public delegate string EdgeIdentity<TVertex, TEdge>(TEdge e);

	public enum PropertyType
	{
		Double,
		Integer,
		Int32 = Integer,
		Boolean,
		String,
		DateTime
	}

	/// <summary>
	/// A named property of one value type, kept per item.
	/// </summary>
	public class PropertyHandler<T>
	{
		private readonly string mName;
		private readonly PropertyType mValueType;
		private readonly Dictionary<T, object> mValues = new Dictionary<T, object>();

		public PropertyHandler(string name, PropertyType valueType)
		{
			mName = name;
			mValueType = valueType;
		}

		public string Name
		{
			get { return mName; }
		}

		public PropertyType ValueType
		{
			get { return mValueType; }
		}

		/// <summary>
		/// Stores the value converted to the handler's type (a double read by an Integer handler
		/// is rounded); null removes the item's value.
		/// </summary>
		public void SetRawValue(T item, object value)
		{
			if (value == null)
			{
				mValues.Remove(item);
				return;
			}
			mValues[item] = Convert.ChangeType(value, ClrType(mValueType), CultureInfo.InvariantCulture);
		}

		public void SetDefaultValue(T item)
		{
			mValues[item] = DefaultValue(mValueType);
		}

		/// <summary>
		/// False when the item has no value; value is then the type's default.
		/// </summary>
		public bool TryGetRawValue(T item, ref object value)
		{
			object stored;
			if (mValues.TryGetValue(item, out stored))
			{
				value = stored;
				return true;
			}
			value = DefaultValue(mValueType);
			return false;
		}

		private static Type ClrType(PropertyType type)
		{
			switch (type)
			{
				case PropertyType.Double:
					return typeof(double);
				case PropertyType.Integer:
					return typeof(int);
				case PropertyType.Boolean:
					return typeof(bool);
				case PropertyType.String:
					return typeof(string);
				case PropertyType.DateTime:
					return typeof(DateTime);
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		private static object DefaultValue(PropertyType type)
		{
			switch (type)
			{
				case PropertyType.Double:
					return 0.0;
				case PropertyType.Integer:
					return 0;
				case PropertyType.Boolean:
					return false;
				case PropertyType.String:
					return "";
				case PropertyType.DateTime:
					return DateTime.MinValue;
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}
	}
}
