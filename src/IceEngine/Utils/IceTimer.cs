using System;
using System.Collections;
using UnityEngine;

namespace IceEngine.Utils
{
    public static class IceTimer
    {
        /// <summary>
        /// Runs onTick count times, one interval apart (unscaled time with realTime), then
        /// onComplete. Runs on DelayInvoke's runner, so it goes on across scene loads.
        /// </summary>
        public static void Start(float interval, int count, Action onTick, Action onComplete, bool realTime)
        {
            DelayInvoke.Runner.StartCoroutine(run(interval, count, onTick, onComplete, realTime));
        }

        private static IEnumerator run(float interval, int count, Action onTick, Action onComplete, bool realTime)
        {
            for (int i = 0; i < count; i++)
            {
                if (realTime)
                {
                    float end = Time.realtimeSinceStartup + interval;
                    while (Time.realtimeSinceStartup < end)
                        yield return null;
                }
                else
                {
                    yield return new WaitForSeconds(interval);
                }
                if (onTick != null)
                    onTick();
            }
            if (onComplete != null)
                onComplete();
        }
    }
}
