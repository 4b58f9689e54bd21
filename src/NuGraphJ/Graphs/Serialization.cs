using System;
using System.Collections.Generic;
using System.Globalization;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    /// <summary>
    /// The value type of a property. The As names are the same values under the names the chart
    /// serializer uses.
    /// </summary>
    public enum PropertyType
    {
        Integer = 0,
        Real = 1,
        Boolean = 2,
        String = 3,
        AsDateTime = 4,
        AsInt = Integer,
        AsBool = Boolean,
        AsString = String,
    }

    public delegate string VertexIdentity<TVertex>(TVertex v);

    public delegate string EdgeIdentity<TVertex, TEdge>(TEdge e);

    /// <summary>
    /// A named property of graph items, with a value of one type per item. Values are stored
    /// converted to that type.
    /// </summary>
    public class PropertyHandler<T>
    {
        private readonly string                 mName;
        private readonly PropertyType           mValueType;
        private readonly Dictionary<T, object>  mValues;

        public PropertyHandler(string name, PropertyType valueType)
        {
            mName = name;
            mValueType = valueType;
            mValues = new Dictionary<T, object>();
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
        /// Stores the value converted to the handler's type (a double read into an Integer handler
        /// is rounded); null stores the type's default.
        /// </summary>
        public virtual void SetRawValue(T item, object value)
        {
            mValues[item] = value == null
                ? DefaultValue(mValueType)
                : Convert.ChangeType(value, ClrType(mValueType), CultureInfo.InvariantCulture);
        }

        public virtual void SetDefaultValue(T item)
        {
            mValues[item] = DefaultValue(mValueType);
        }

        /// <summary>
        /// Returns false, with the type's default in value, for an item that has no value.
        /// </summary>
        public virtual bool TryGetRawValue(T item, out object value)
        {
            if (mValues.TryGetValue(item, out value))
                return true;
            value = DefaultValue(mValueType);
            return false;
        }

        private static Type ClrType(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.Integer:
                    return typeof(int);
                case PropertyType.Real:
                    return typeof(double);
                case PropertyType.Boolean:
                    return typeof(bool);
                case PropertyType.AsDateTime:
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        private static object DefaultValue(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.Integer:
                    return 0;
                case PropertyType.Real:
                    return 0.0;
                case PropertyType.Boolean:
                    return false;
                case PropertyType.AsDateTime:
                    return DateTime.MinValue;
                default:
                    return "";
            }
        }
    }
}
