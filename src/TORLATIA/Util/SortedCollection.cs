/*
 * Keeps items in CompareTo order, with Min as the smallest. Items that compare equal count as one,
 * so Add returns false for them.
 */
using System;
using System.Collections.Generic;

namespace TORLATIA.Util
{
  public class SortedCollection<T> where T : IComparable
  {
    private SortedSet<T> items = new SortedSet<T>(Comparer<T>.Create((a, b) => a.CompareTo(b)));

    public bool Add(T item)
    {
      return items.Add(item);
    }

    public bool Remove(T item)
    {
      return items.Remove(item);
    }

    public T Min
    {
      // On an empty collection SortedSet.Min returns default(T) instead of throwing.
      get { return items.Min; }
    }

    public int Count
    {
      get { return items.Count; }
    }

    public void Clear()
    {
      items.Clear();
    }
  }
}
