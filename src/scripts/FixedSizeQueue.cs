/*
 * Caps a queue at Limit items; each Enqueue drops the oldest overflow and hands it back through
 * destroy, or null if nothing was dropped.
 */
using System.Collections;

public class FixedSizeQueue<T> {
    public int Limit { get; set; }
    private Queue q = new Queue();

    public void Enqueue(T obj, out object destroy) {
        destroy = null;
        q.Enqueue(obj);

        while (q.Count > Limit) {
            destroy = q.Dequeue();
        }
    }
}
