using System.Collections.Generic;

namespace IceEngine.Utils
{
    /// <summary>
    /// Static pools of T keyed by id. A destroyed Unity object is never handed out.
    /// </summary>
    public static class SafeObjPool<T> where T : class
    {
        private static readonly Dictionary<int, List<T>> pools = new Dictionary<int, List<T>>();
        private static readonly Dictionary<int, int> limits = new Dictionary<int, int>();

        /// <summary>
        /// Starts an empty pool for id. With fixedSize the pool keeps at most size objects and Add
        /// leaves out the rest; otherwise it grows.
        /// </summary>
        public static void Init(int id, int size, bool fixedSize)
        {
            pools[id] = new List<T>(size);
            if (fixedSize)
                limits[id] = size;
            else
                limits.Remove(id);
        }

        /// <summary>
        /// Starts the pool of id if Init was never called for it.
        /// </summary>
        public static void Add(int id, T obj)
        {
            List<T> pool;
            if (!pools.TryGetValue(id, out pool))
            {
                pool = new List<T>();
                pools[id] = pool;
            }
            int limit;
            if (limits.TryGetValue(id, out limit) && pool.Count >= limit)
                return;
            pool.Add(obj);
        }

        /// <summary>
        /// Takes the last added live object out of the pool; null when none is left.
        /// </summary>
        public static T Get(int id)
        {
            List<T> pool;
            if (!pools.TryGetValue(id, out pool))
                return null;
            while (pool.Count > 0)
            {
                T obj = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
                if (IsAlive(obj))
                    return obj;
            }
            return null;
        }

        /// <summary>
        /// Drops destroyed objects from every pool.
        /// </summary>
        public static void GC()
        {
            foreach (List<T> pool in pools.Values)
                pool.RemoveAll(obj => !IsAlive(obj));
        }

        private static bool IsAlive(T obj)
        {
            // A destroyed Unity object compares equal to null.
            UnityEngine.Object uo = obj as UnityEngine.Object;
            return (object)uo != null ? uo != null : obj != null;
        }
    }
}
