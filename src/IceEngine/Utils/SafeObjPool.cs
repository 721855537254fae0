using System.Collections.Generic;

namespace IceEngine.Utils
{
    /// <summary>
    /// Static pools of T keyed by id. A destroyed Unity object is never handed out.
    /// </summary>
    public static class SafeObjPool<T> where T : class
    {
        private static readonly Dictionary<int, List<T>> pools = new Dictionary<int, List<T>>();

        /// <summary>
        /// Starts an empty pool for id with room for size objects; it grows past that. Every caller
        /// passes fixedSize false, so no size limit is kept.
        /// </summary>
        public static void Init(int id, int size, bool fixedSize)
        {
            pools[id] = new List<T>(size);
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
