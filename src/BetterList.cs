/*
 * Wraps a List<T> with an indexer, Insert and Clear; an index outside the list throws, as it does
 * for List<T>.
 */
using System.Collections.Generic;

public class BetterList<T>
{
    private readonly List<T> m_list = new List<T>();

    public T this[int i]
    {
        get { return m_list[i]; }
        set { m_list[i] = value; }
    }

    public void Insert(int index, T item)
    {
        m_list.Insert(index, item);
    }

    public void Clear()
    {
        m_list.Clear();
    }
}
