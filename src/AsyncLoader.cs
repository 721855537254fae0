using UnityEngine;
using IceEngine.Core;
using IceEngine.Utils;

/// <summary>
/// Loads a level through AsyncUtil, running the load on this behaviour.
/// </summary>
public class AsyncLoader : MonoBehaviour
{
    private bool loading;

    public void AsyncLoadLevelAdditive(string level)
    {
        loading = true;
        IceEngineCore.InitBehaviour(this);
        AsyncUtil.AsyncLoadLevelAdditive(level);
    }

    /// <summary>
    /// Null until this loader starts a load, as AsyncUtil keeps whatever load ran last.
    /// </summary>
    public AsyncOperation async
    {
        get { return loading ? AsyncUtil.async : null; }
    }
}
