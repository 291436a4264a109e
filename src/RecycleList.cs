using System;
using System.Collections.Generic;

/// <summary>
/// A list whose elements are kept after Clear or shrinking and handed out again by AdjustListSize,
/// so a reply can be read into the same objects each time.
/// </summary>
public class RecycleList<T> where T : class, new()
{
	readonly List<T> items;
	int count;

	public RecycleList() : this(4) { }
	public RecycleList(int capacity) { items = new List<T>(capacity); }

	public int Count { get { return count; } }

	public T this[int index]
	{
		get
		{
			if (index < 0 || index >= count) throw new ArgumentOutOfRangeException("index");
			return items[index];
		}
	}

	/// <summary>Makes Count equal size, reusing kept elements and making new ones where needed.</summary>
	public void AdjustListSize(int size)
	{
		while (items.Count < size)
			items.Add(new T());
		count = size;
	}

	public void Add(T item)
	{
		if (count < items.Count) items.Insert(count, item);
		else items.Add(item);
		++count;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= count) throw new ArgumentOutOfRangeException("index");
		T item = items[index];
		items.RemoveAt(index);
		items.Add(item);
		--count;
	}

	public void Clear()
	{
		count = 0;
	}

	public void Sort(Comparison<T> comparison)
	{
		items.Sort(0, count, Comparer<T>.Create(comparison));
	}
}
