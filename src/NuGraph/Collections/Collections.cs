using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// A value per vertex or edge.
	/// </summary>
	public class PropertyMap<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public PropertyMap()
		{
		}

		public PropertyMap(int capacity)
			: base(capacity)
		{
		}
	}
}
