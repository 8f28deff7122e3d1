using System.Collections.Generic;

public class FastList<T> : List<T>
{
	public FastList()
	{
	}

	public FastList(int capacity) : base(capacity)
	{
	}

	public FastList(IEnumerable<T> collection) : base(collection)
	{
	}

	// Removes in constant time: the last item takes the removed one's place, so the order changes.
	public void RemoveAtWithSwap(int index)
	{
		int last = Count - 1;
		this[index] = this[last];
		RemoveAt(last);
	}

	public bool RemoveWithSwap(T item)
	{
		int index = IndexOf(item);
		if (index < 0)
		{
			return false;
		}
		RemoveAtWithSwap(index);
		return true;
	}
}
