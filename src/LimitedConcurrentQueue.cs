/*
 * A queue that keeps at most Size items by dropping the oldest after each Enqueue. Size is
 * Unity-serialized through its backing field.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[Serializable]
public class LimitedConcurrentQueue<T> : System.Collections.Generic.Queue<T>
{

    public LimitedConcurrentQueue(int size)
    {
        Size = size;
    }

    [field: SerializeField]
    public int Size { get; private set; }

    /// <summary>
    /// Hides Queue&lt;T&gt;.Enqueue instead of overriding it, so calls through a Queue&lt;T&gt;
    /// reference skip the trim. Example: with Size 3, enqueuing 1 to 4 leaves 2, 3, 4.
    /// </summary>
    new public void Enqueue(T obj)
    {
        base.Enqueue(obj);
        lock (this)
        {
            while (base.Count > Size)
            {
                T outObj;
                TryDequeue(out outObj);
            }
        }
    }

    bool TryDequeue(out T obj)
    {
        if (base.Count > 0)
        {
            obj = base.Dequeue();
            return true;
        }

        obj = default(T);
        return false;
    }
}
