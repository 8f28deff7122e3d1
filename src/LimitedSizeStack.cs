using System.Collections.Generic;

// A stack that keeps at most its size limit of items: a push onto a full stack drops the oldest.
public class LimitedSizeStack<T>
{
	private readonly int m_MaxSize;
	private readonly LinkedList<T> m_Items = new LinkedList<T>();

	public LimitedSizeStack(int maxSize)
	{
		m_MaxSize = maxSize;
	}

	public int Count
	{
		get { return m_Items.Count; }
	}

	public void Push(T item)
	{
		m_Items.AddLast(item);
		if (m_Items.Count > m_MaxSize)
		{
			m_Items.RemoveFirst();
		}
	}

	public T Pop()
	{
		T item = m_Items.Last.Value;
		m_Items.RemoveLast();
		return item;
	}

	public void Clear()
	{
		m_Items.Clear();
	}
}
