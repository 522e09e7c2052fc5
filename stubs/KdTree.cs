// Stand-in for a third-party k-d tree spatial index: a plain list, searched linearly.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KdTree<T> : IEnumerable<T> where T : Component
{
    protected List<T> Items = new List<T>();

    public KdTree(bool autoTick = false)
    {
    }

    public int Count
    {
        get { return Items.Count; }
    }

    public T this[int index]
    {
        get { return Items[index]; }
        set { Items[index] = value; }
    }

    public void Add(T item)
    {
        Items.Add(item);
    }

    public void Clear()
    {
        Items.Clear();
    }

    public void RemoveAll(Predicate<T> match)
    {
        Items.RemoveAll(match);
    }

    /// <summary>
    /// Searches skip destroyed elements, so predicates never see them.
    /// </summary>
    public KdTree<T> FindAll(Predicate<T> match)
    {
        var result = new KdTree<T>();
        result.Items.AddRange(Items.FindAll(i => i != null && match(i)));
        return result;
    }

    public T Find(Predicate<T> match)
    {
        return Items.Find(i => i != null && match(i));
    }

    public int CountAll(Predicate<T> match)
    {
        return Items.FindAll(i => i != null && match(i)).Count;
    }

    public T FindClosest(Vector3 position)
    {
        T closest = null;
        float distance = float.MaxValue;
        foreach (T item in Items)
        {
            if (item == null) continue;
            float d = Vector3.Distance(item.transform.position, position);
            if (d < distance)
            {
                distance = d;
                closest = item;
            }
        }
        return closest;
    }

    /// <summary>
    /// Every live element, nearest first.
    /// </summary>
    public List<T> FindClose(Vector3 position)
    {
        var result = Items.FindAll(i => i != null);
        result.Sort((a, b) => Vector3.Distance(a.transform.position, position).CompareTo(Vector3.Distance(b.transform.position, position)));
        return result;
    }

    /// <summary>
    /// Positions are read when searching, so there is nothing to rebuild.
    /// </summary>
    public void UpdatePositions()
    {
    }

    public IEnumerator<T> GetEnumerator()
    {
        return Items.FindAll(i => i != null).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
