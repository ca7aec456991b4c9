// Stand-in for the maker's weldaVo.iwObjects.WContextItems: named values.
using System.Collections.Generic;

namespace weldaVo.iwObjects
{
	public class WContextItems
	{
		private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

		public void Add(string name, object value)
		{
			_items[name] = value;
		}

		public object ObjectByName(string name)
		{
			object value;
			_items.TryGetValue(name, out value);
			return value;
		}
	}
}
