/*
 * Returns random picks from a list: Select keeps a random subset in the original order, and
 * Shuffle returns a random permutation. Both copy the input into a List, work on the copy with
 * UnityEngine.Random, and return a new array. Null input returns null, and an empty list is
 * returned as the same instance.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace IceEngine.Utils
{
    public sealed class ArrayUtil
    {
        private ArrayUtil() { }

        public static IList<T> Select<T>(IList<T> arr, int num = 1)
        {
            if(arr == null)
            {
                return null;
            }

            var count = arr.Count;
            if(count > 0)
            {
                List<T> list = new List<T>(arr);

                // Clamps num to 1..count; for example num 0 gives 1, and num 5 with 3 elements
                // gives 3.
                num = num <= count ? num >= 1 ? num : 1 : count;

                while(list.Count > num)
                {
                    list.RemoveAt(Random.Range(0, list.Count));
                }

                return list.ToArray();
            }
            return arr;
        }

        public static IList<T> Shuffle<T>(IList<T> arr)
        {
            if(arr == null)
            {
                return null;
            }

            var count = arr.Count;
            if(count > 0)
            {
                List<T> list = new List<T>(arr);
                List<T> result = new List<T>();

                int randIdx = 0;

                while(count-- > 0)
                {
                    randIdx = Random.Range(0, list.Count);
                    result.Add(list[randIdx]);
                    list.RemoveAt(randIdx);
                }

                return result.ToArray();
            }
            return arr;
        }
    }
}
