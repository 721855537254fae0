using UnityEngine;
using IceEngine.Core;
using IceEngine.Utils;

/// <summary>
/// Loads a level through AsyncUtil, running the load on this behaviour.
/// </summary>
public class AsyncLoader : MonoBehaviour
{
    public void AsyncLoadLevelAdditive(string level)
    {
        IceEngineCore.InitBehaviour(this);
        AsyncUtil.AsyncLoadLevelAdditive(level);
    }

    public AsyncOperation async
    {
        get { return AsyncUtil.async; }
    }
}
