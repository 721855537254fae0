using UnityEngine;

namespace IceEngine.Core
{
    public static class IceEngineCore
    {
        /// <summary>
        /// The behaviour the kit runs its coroutines on (AsyncUtil); set by InitBehaviour.
        /// </summary>
        public static MonoBehaviour MainBehaviour { get; private set; }

        public static void InitBehaviour(MonoBehaviour behaviour)
        {
            MainBehaviour = behaviour;
        }
    }
}
