/*
 * Times count calls of an action with a Stopwatch and logs the total milliseconds to the Unity
 * console; the time covers all calls together, not each one.
 */
using System;
using System.Diagnostics;

namespace IceEngine.Utils
{
    public sealed class BenchMark
    {
        private BenchMark()
        {
        }

        public static void Test(int count, Action f)
        {
            Stopwatch sw = Stopwatch.StartNew();

            for (int i = 0;i < count; i++)
            {
                f.Invoke();
            }

            sw.Stop();
            UnityEngine.Debug.Log(f + " cost : " + sw.ElapsedMilliseconds + " ms.");
        }
    }
}
