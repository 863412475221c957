using System;
using System.Collections.Generic;

namespace CydeTia.Util.DataStructures
{
    /// <summary>
    /// Pools instances of the subclasses of T, one queue per runtime type. An empty queue is
    /// refilled through the type's parameterless constructor, which may be non-public.
    /// </summary>
    public class MultiPool<T> where T : class, ICopy<T>
    {
        private Dictionary<Type, Queue<T>> Pools = new Dictionary<Type, Queue<T>>();

        /// <summary>
        /// Takes an instance of source's runtime type from the pool and fills it through
        /// source.CopyTo.
        /// </summary>
        public T UnpoolAndCopyFrom(T source)
        {
            Queue<T> pool = GetPool(source.GetType());
            T item = pool.Count > 0 ? pool.Dequeue() : (T)Activator.CreateInstance(source.GetType(), true);
            source.CopyTo(item);
            return item;
        }

        /// <summary>
        /// Returns an instance to the pool of its runtime type.
        /// </summary>
        public void Repool(T item)
        {
            GetPool(item.GetType()).Enqueue(item);
        }

        private Queue<T> GetPool(Type type)
        {
            Queue<T> pool;
            if (!Pools.TryGetValue(type, out pool))
            {
                pool = new Queue<T>();
                Pools.Add(type, pool);
            }
            return pool;
        }
    }
}
