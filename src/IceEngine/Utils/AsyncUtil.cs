/*
 * Starts scene loads as coroutines on the engine's main behaviour and keeps the latest
 * AsyncOperation in one static field, which the async property exposes. It is null until a load
 * has started, and each new load replaces it.
 */
using System.Collections;
using IceEngine.Core;
using UnityEngine;

namespace IceEngine.Utils
{
    public sealed class AsyncUtil
    {
        private static AsyncOperation _async;

        private AsyncUtil() { }

        public static void AsyncLoadLevel(string level)
        {
            IceEngineCore.MainBehaviour.StartCoroutine(loadLevel(level));
        }

        public static void AsyncLoadLevelAdditive(string level)
        {
            IceEngineCore.MainBehaviour.StartCoroutine(loadLevelAdditive(level));
        }

        public static IEnumerator loadLevel(string nextLevel)
        {
            _async = Application.LoadLevelAsync(nextLevel);
            // Yielding the operation resumes the coroutine once loading is done.
            yield return _async; 
        }

        static IEnumerator loadLevelAdditive(string nextLevel)
        {
            _async = Application.LoadLevelAdditiveAsync(nextLevel);
            yield return _async;
        }

        public static AsyncOperation async
        {
            get
            {
                return _async;
            }
        }
    }
}
