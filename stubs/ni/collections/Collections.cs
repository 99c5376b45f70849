// Stand-in for the ni framework's collections: a lookup table that answers the value type's default for a missing key, a growable item list, an entity collection.
using System.Collections;
using System.Collections.Generic;

namespace ni.collections
{
	public partial class LookupTable<K, V>
	{
		private readonly Dictionary<K, V> myItems = new Dictionary<K, V>();

		public void set(K key, V value)
		{
			myItems[key] = value;
		}

		public V get(K key)
		{
			V value;
			return key != null && myItems.TryGetValue(key, out value) ? value : default(V);
		}

		public bool containsKey(K key)
		{
			return key != null && myItems.ContainsKey(key);
		}

		public void remove(K key)
		{
			myItems.Remove(key);
		}
	}

	public partial class ItemList<T> : IEnumerable<T>
	{
		private readonly List<T> myItems;

		public ItemList(int capacity)
		{
			myItems = new List<T>(capacity);
		}

		public void add(T item)
		{
			myItems.Add(item);
		}

		public T get(int index)
		{
			return myItems[index];
		}

		/// <summary>Sets the item at an index, growing the list with default items up to it.</summary>
		public void setItem(int index, T item)
		{
			while (myItems.Count <= index)
			{
				myItems.Add(default(T));
			}
			myItems[index] = item;
		}

		public int size()
		{
			return myItems.Count;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return myItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public partial class EntityCollection<T>
	{
		private readonly List<T> myItems;

		public EntityCollection(List<T> items)
		{
			myItems = items;
		}

		public int getCount()
		{
			return myItems.Count;
		}

		public T get(int index)
		{
			return myItems[index];
		}
	}
}
